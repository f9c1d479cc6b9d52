/*
 * Loads the country catalogue from the app's API and answers lookups on it: a country's folder,
 * its departments and their ids. Get() keeps the parsed list in a static field after the first OK
 * response; a failed request leaves the field null, so the next call tries again. The remaining
 * lookups all go through Get(string), which finds a country by exact name.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace PetanqueCalendriers.Models.SheetsApi
{
    public class ApiPays
    {
        private static List<Pays> _pays;
        public static async Task<List<Pays>> Get()
        {
            // The cache is shared by all callers for the life of the process and is not refreshed
            // once filled.
            if (_pays == null)
            {
                using var requestMessage = new HttpRequestMessage(HttpMethod.Get, $"{ApiKey.ApiBase}/prod/calendriers.private/pays.json");
                requestMessage.Headers.Add("x-api-key", ApiKey.GetApiKey());
                using var client = new HttpClient();
                using var response = await client.SendAsync(requestMessage);
                var output = await response.Content.ReadAsStringAsync();
                output = output.Replace("\r", "");
                output = output.Replace("\n", "");

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    _pays = JsonConvert.DeserializeObject<List<Pays>>(output);
                }
            }
            return _pays;
        }

        public static async Task<Pays> Get(string pays)
        {
            // Exact, case-sensitive match on the name; an unknown name gives null.
            return (await Get()).FirstOrDefault(p => p.pays == pays);
        }
        public static async Task<List<string>> GetNomsPaysList()
        {
            return new  List<string>((await Get()).Select(p => p.pays));
        }
        public static async Task<List<string>> GetNomsDepartementsList(string pays)
        {
           return new List<string>((await GetDepartements(pays)).Select(d => d.departement));
        }
        public static async Task<List<Departement>> GetDepartements(string pays)
        {
            return (await Get(pays)).departements;
        }
       public static async Task<string> GetFolder(string pays)
        {
            return (await Get(pays)).folder;
        }

        public static async Task<Dictionary<string, string>> GetDepartementToSheetId(string pays)
        {
            var departementToSheetIds = new Dictionary<string, string>();
            var depts = (await Get(pays)).departements;
            foreach (var d in depts)
            {
                // Dictionary.Add throws if a department name appears twice in the country's list.
                departementToSheetIds.Add(d.departement, d.id);
            }
			return departementToSheetIds;
        }
    }
    public class Departement
    {
        public string departement  { get; set;}
        public string id { get; set;}
    }
    public class Pays
    {
        public string pays { get; set;}
        public string folder { get; set; }
        public List<Departement> departements { get; set; }
	}
}
