/*
 * Fetches the players of one department of a country, with their points and competition results,
 * from the app's API. The country is mapped to its folder through ApiPays, and the file is
 * requested under the folder's Joueurs path with the platform API key. Line breaks are removed
 * before Newtonsoft.Json builds the player objects.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
namespace PetanqueCalendriers.Models.SheetsApi
{
    public class ApiJoueurs
    {
        public static async Task<List<JoueurObject>> Get(string pays, string departement)
        {
            pays = await ApiPays.GetFolder(pays);
            // For folder "F" and department "64", this requests F%2FJoueurs%2F64.json, where %2F
            // is an encoded slash.
            var endPath = $"{pays}%2FJoueurs%2F{departement}.json";

			using var requestMessage = new HttpRequestMessage(HttpMethod.Get, $"{ApiKey.ApiBase}/prod/calendriers.private/{endPath}");
            string key = ApiKey.GetApiKey();
            requestMessage.Headers.Add("x-api-key", key);
            using var client = new HttpClient();
            using var response = await client.SendAsync(requestMessage);
            var output = await response.Content.ReadAsStringAsync();
            output = output.Replace("\r", "");
            output = output.Replace("\n", "");

            var joueursAndLicences = new List<JoueurObject>();
            // A non-OK status returns an empty list; network failures and malformed JSON are not
            // caught and reach the caller.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                joueursAndLicences = JsonConvert.DeserializeObject<List<JoueurObject>>(output);
            }
            return joueursAndLicences;
        }
    }

    public class JoueurObject
    {
        public string licence { get; set; }
        public string nom { get; set; }
        public string prenom { get; set; }
        /// <summary>
        /// Parsed by Newtonsoft.Json from the JSON date text; a value it cannot read as a date
        /// fails the whole list.
        /// </summary>
        public DateTime date { get; set; }
        public string sexe { get; set; }
        public string comite { get; set; }
        public string numClub { get; set; }
        public string nomClub { get; set; }
        public string classification { get; set; }
        public string anneeReprise { get; set; }
        public string position { get; set; }
        public string nationalite { get; set; }
        public string visteMedicale { get; set; }
        public string lienphoto { get; set; }
        public string pointsCategorise { get; set; }
        public string pointsNonCategorise { get; set; }
        public string pointsTotaux { get; set; }
        public List<ResultatObject> resultats { get; set; }
    }
    public class ResultatObject
    {
        public DateTime date { get; set; }
        public string numeroConcours { get; set; }
        public string jeu { get; set; }
        public string nature { get; set; }
        public string niveau { get; set; }
        public string categorie { get; set; }
        public string nbEquipes { get; set; }
        public string clubOrganisateur { get; set; }
        public string libelleResultat { get; set; }
        public string points { get; set; }
        public bool isCategorise { get; set; }
    }
}
