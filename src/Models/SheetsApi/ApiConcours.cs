/*
 * Fetches the competition list for one department of a country as JSON from the app's API. The
 * country name is first turned into its folder through ApiPays, then {folder}%2F{departement}.json
 * is requested with the platform API key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
namespace PetanqueCalendriers.Models.SheetsApi
{
    public class ApiConcours
    {
        public static async Task<List<ConcoursObject>> Get(string pays, string departement)
        {
            pays = await ApiPays.GetFolder(pays);
            using var requestMessage = new HttpRequestMessage(HttpMethod.Get, $"{ApiKey.ApiBase}/prod/calendriers.private/{pays}%2F{departement}.json");
            requestMessage.Headers.Add("x-api-key", ApiKey.GetApiKey());
            using var client = new HttpClient();
            using var response = await client.SendAsync(requestMessage);
            var output = await response.Content.ReadAsStringAsync();
            output = output.Replace("\r", "");
            output = output.Replace("\n", "");

            var concoursObjects = new List<ConcoursObject>();
            // Any status other than OK yields an empty list rather than an exception.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                concoursObjects = JsonConvert.DeserializeObject<List<ConcoursObject>>(output);
            }
            return concoursObjects;
        }
    }

    public class ConcoursObject
    {
        public string adresse { get; set; }
        public string date { get; set; }
        public string heure { get; set; }
        public string annul { get; set; }
        public string categorie { get; set; }
        public string club { get; set; }
        public string dtails { get; set; }
        public string type { get; set; }
        public string contacts { get; set; }
    }
}
