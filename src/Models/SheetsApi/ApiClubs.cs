/*
 * Downloads a country's club list and a club ranking file from the app's API, then merges the
 * ranking into the clubs. Get resolves the country's folder through ApiPays and fetches both JSON
 * files with the platform API key. It then indexes clubs by club number and copies points and
 * player counts onto the matching clubs. The two fetch helpers differ only in the element type
 * they deserialize, and each returns an empty list on a non-OK status.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace PetanqueCalendriers.Models.SheetsApi
{
    public class ApiClubs
    {
        /// <summary>
        /// Clubs with no ranking entry keep their default points and counts; ranking entries with
        /// no matching club are ignored.
        /// </summary>
        public static async Task<List<ClubObject>> Get(string pays)
        {

            pays = await ApiPays.GetFolder(pays);
            var key = ApiKey.GetApiKey();
            // %2F is an encoded slash, so the folder and file name travel as a single path
            // segment.
            var endPath = $"{pays}%2FClubs.json";
            var clubsObjects = await GetClubsObjects(key, endPath);

            // The ranking file sits under a fixed year folder in the country's Joueurs path.
            endPath = $"{pays}%2FJoueurs%2F2023%2FclubsParNombreTotalDePoints.json";
            var clubsClassements = await GetClubsClassementsObjects(key, endPath);
            var dicoClubs = new Dictionary<string, ClubObject>();
            foreach (var club in clubsObjects)
            {
                try
                {
                    // Dictionary.Add throws on a repeated or null club number, and that club is
                    // then skipped, so the first club with a given number receives the ranking
                    // data.
                    dicoClubs.Add(club.numclub, club);
                }
                catch (Exception)
                {
                }
            }

            foreach (var clubClassement in clubsClassements) 
            { 
                // The dictionary holds the same objects as clubsObjects, so updating them here
                // changes the returned list.
                dicoClubs.TryGetValue(clubClassement.Numero, out var club);
                if(club != null)
                {
                    club.nbPoints = clubClassement.nbPoints;
                    club.PointsParJoueur = clubClassement.PointsParJoueur;
                    club.nbJoueurs = clubClassement.nbJoueurs;
                }
            }
            return clubsObjects;

        }
        private static async Task<List<ClubObject>> GetClubsObjects(string key, string endPath)
        {
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, $"{ApiKey.ApiBase}/prod/calendriers.private/{endPath}");
            requestMessage.Headers.Add("x-api-key", key);

            var clubsObjects = new List<ClubObject>();
            using (var client = new HttpClient())
            {
                var response = await client.SendAsync(requestMessage);
                var output = await response.Content.ReadAsStringAsync();
                // Line breaks are stripped before parsing. The body is read whatever the status,
                // but only an OK response is deserialized.
                output = output.Replace("\r", "");
                output = output.Replace("\n", "");
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    clubsObjects = JsonConvert.DeserializeObject<List<ClubObject>>(output);
                }
            }

            return clubsObjects;
        }
        private static async Task<List<ClubClassementObject>> GetClubsClassementsObjects(string key, string endPath)
        {
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, $"{ApiKey.ApiBase}/prod/calendriers.private/{endPath}");
            requestMessage.Headers.Add("x-api-key", key);

            var clubsClassementsObjects = new List<ClubClassementObject>();
            using (var client = new HttpClient())
            {
                var response = await client.SendAsync(requestMessage);
                var output = await response.Content.ReadAsStringAsync();
                output = output.Replace("\r", "");
                output = output.Replace("\n", "");
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    clubsClassementsObjects = JsonConvert.DeserializeObject<List<ClubClassementObject>>(output);
                }
            }

            return clubsClassementsObjects;
        }
    }

    public class ClubObject
    {
        public string classementNational { get; set; }
        public string nbPoints { get; set; }
        public string classementDep { get; set; }
        public string classementReg { get; set; }
        public string club { get; set; }
        public string ligue { get; set; }
        public string departement { get; set; }
        public string nomcomite { get; set; }
        public string nomregion { get; set; }
        public string numclub { get; set; }
        public string email { get; set; }
        //Adresse du siége du club
        public string adresseclub { get; set; }
        public string adresseterrain { get; set; }
        public string president { get; set; }
        public string telpresident { get; set; }
        public string ville { get; set; }
        public string codepostal { get; set; }
        public string emailpresident { get; set; }
        public string liensiteinternetoufacebook { get; set; }
        public string autresinfos { get; set; }
        public string telephone { get; set; }
        public int nbJoueurs { get; set; }
        public decimal PointsParJoueur { get; set; }
    }
    public class ClubClassementObject
    {
        public string Nom {get; set;}
        public string Numero {get; set;}
        public int nbJoueurs { get; set; }
        public string nbPoints { get; set; }
        public decimal PointsParJoueur { get; set; }
    }
}
