/*
 * Finds the competitions on the results site that match a calendar entry by department, date and
 * club name. Get searches one department for a single day and keeps each table row that has a
 * results button as a ConcoursResultat with its id and club text. It scores each club against the
 * searched name, loads each competition's details, keeps only the entries tied for the best score,
 * and numbers them from 0. The similarity score averages a Levenshtein ratio and a Jaccard ratio
 * over character sets, after short, common and non-alphabetic words are removed. GetHtmlResult
 * undoes escaped characters and, for result requests, unwraps the html field of a JSON object.
 */
using HtmlAgilityPack;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace PetanqueCalendriers.Geslico
{
    public class ResultatsConcoursListApi
    {
        /// <summary>
        /// Lowercase entries, matched against words that FilterAndPrepareString has already
        /// lowered.
        /// </summary>
        private static readonly HashSet<string> ExcludedWords = new HashSet<string> { "pétanque", "petanque", "club", "des", "les", "du", "de", "la" };

        public static async Task<List<ConcoursResultat>> Get(string departement, DateTime startTime, string club)
        {
            // National entries take the department from the parentheses in the club text; for
            // example, "X (13)" gives "13". Without parentheses, Substring throws outside the try
            // below.
            if (departement == "Nat.")
            {
                int indDeb = club.IndexOf('(');
                int indFin = club.IndexOf(')');
                departement = club.Substring(indDeb + 1, indFin - indDeb - 1);
            }
            List<ConcoursResultat> concoursResultatList = new List<ConcoursResultat>();
            try
            {
                // One search request per call; any failure here is logged and yields an empty
                // result list.
                List<ConcoursResultat> concoursResultats = GetConcoursResultatFromHtml(await GetHtmlResult(GetUrlFromInfos(departement, startTime), true));

                foreach (ConcoursResultat concoursResultat in concoursResultats)
                {
                    var similarity = CalculateSimilarity(club, concoursResultat.Club);
                    concoursResultat.Similarity = similarity;

                    // A details failure is caught per competition, so that entry is still kept
                    // with only its id, club and score.
                    try
                    {
                        var cr = await ResultatsConcoursDetailsApi.Get(concoursResultat.Id);
                        concoursResultat.LoadFrom(cr);
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine("\nException Caught!");
                        System.Console.WriteLine("Message :{0} ", ex.Message);
                    }
                    concoursResultatList.Add(concoursResultat);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("\nException Caught!");
                System.Console.WriteLine("Message :{0} ", ex.Message);
            }
            // Negating the score sorts from highest to lowest, and OrderBy keeps the site's order
            // among equal scores.
            concoursResultatList = new List<ConcoursResultat>(concoursResultatList.OrderBy(c => c.Similarity * -1));
            if (concoursResultatList.Count > 0)
            {

                // Trouver la valeur maximale de la propriété

                double firstSimilarity = concoursResultatList[0].Similarity;

                // Filtrer les objets en fonction de la valeur maximale

                concoursResultatList = new List<ConcoursResultat>(concoursResultatList.TakeWhile(conc => conc.Similarity == firstSimilarity));

            }
            // Index is the position in the filtered list; for example, scores 1, 1 and 0.6 leave
            // two entries, numbered 0 and 1.
            int ind = 0;
            foreach (ConcoursResultat concoursResultat in concoursResultatList)
            {
                concoursResultat.Index = ind;
                ind++;
            }
            return concoursResultatList;
        }

        /// <summary>
        /// Example: "Pétanque Club des Oliviers 2" becomes "oliviers". The words pétanque, club and
        /// des are excluded, and "2" is too short. A hyphenated word such as saint-jean is dropped
        /// because the hyphen is neither a delimiter nor a letter.
        /// </summary>
        private static string FilterAndPrepareString(string input)
        {
            char[] delimiterChars = { ' ', '.', ',', ';', ':', '!', '?' };
            string[] words = input.ToLower().Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries)
                                     .Where(word => word.Length > 2 && !ExcludedWords.Contains(word)) // Exclure les mots de deux lettres ou moins
                                     .Where(word => word.All(char.IsLetter)) // Conserver uniquement les mots alphabétiques qui ont au moins 3 lettres
                                     .ToArray();

            return string.Join(" ", words);
        }

        /// <summary>
        /// Returns a score from 0 to 1. An empty filtered source is contained in every target, so
        /// it scores 1.
        /// </summary>
        public static double CalculateSimilarity(string source, string target)
        {
            source = FilterAndPrepareString(source);
            target = FilterAndPrepareString(target);

            if (target.Contains(source))
            {
                return 1;
            }
            if (source == target)
            {
                return 1.0; // 100% similar exact
            }

            // Reached only when the target is empty and the source is not, which scores 0.
            if (source.Length == 0 || target.Length == 0)
            {
                return 0.0; // 0% similar if one is empty
            }

            // Example: "oliviers" against "olivier" gives a distance of 1, so 1 - 1/8 = 0.875. The
            // character sets give 6 shared letters out of 7, about 0.857, and the average is about
            // 0.866.
            int distance = ComputeLevenshteinDistance(source, target);
            double levenshteinSimilarity = 1.0 - (double)distance / Math.Max(source.Length, target.Length);

            HashSet<char> sourceSet = new HashSet<char>(source);
            HashSet<char> targetSet = new HashSet<char>(target);
            HashSet<char> intersection = new HashSet<char>(sourceSet);
            intersection.IntersectWith(targetSet);
            HashSet<char> union = new HashSet<char>(sourceSet);
            union.UnionWith(targetSet);
            double jaccardSimilarity = union.Count == 0 ? 0 : (double)intersection.Count / union.Count;

            // Average of the two similarities
            return (levenshteinSimilarity + jaccardSimilarity) / 2.0;
        }

        /// <summary>
        /// CalculateSimilarity only calls this with two non-empty, different strings, so the guard
        /// returns above the table are not reached from there.
        /// </summary>
        private static int ComputeLevenshteinDistance(string source, string target)
        {
            if ((source == null) || (target == null)) return 0;
            if ((source.Length == 0) || (target.Length == 0)) return 0;
            if (source == target) return source.Length;

            int sourceWordCount = source.Length;
            int targetWordCount = target.Length;


            // Step 1
            if (sourceWordCount == 0)
                return targetWordCount;

            if (targetWordCount == 0)
                return sourceWordCount;

            // Cell [i, j] holds the edit distance between the first i characters of source and the
            // first j characters of target.
            int[,] distance = new int[sourceWordCount + 1, targetWordCount + 1];

            // Step 2
            for (int i = 0; i <= sourceWordCount; distance[i, 0] = i++) ;
            for (int j = 0; j <= targetWordCount; distance[0, j] = j++) ;

            for (int i = 1; i <= sourceWordCount; i++)
            {
                for (int j = 1; j <= targetWordCount; j++)
                {
                    // Step 3
                    int cost = (target[j - 1] == source[i - 1]) ? 0 : 1;

                    // Step 4
                    distance[i, j] = Math.Min(Math.Min(distance[i - 1, j] + 1, distance[i, j - 1] + 1), distance[i - 1, j - 1] + cost);
                }
            }

            return distance[sourceWordCount, targetWordCount];
        }

        private static List<ConcoursResultat> GetConcoursResultatFromHtml(string htmlBody)
        {
            List<ConcoursResultat> concoursResultatList = new List<ConcoursResultat>();
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(htmlBody);
            // Only rows containing the green results button become competitions; other rows are
            // ignored.
            foreach (HtmlNode rowNode in HtmlHelper.FindSubElements(doc.DocumentNode, "tr"))
            {
                List<HtmlNode> lstBtns = HtmlHelper.FindSubElementsWithAttribute(rowNode, "a", "class", "btn btn-success btn-cons");
                if (lstBtns.Count > 0)
                {
                    HtmlNode buttonResultatsNode = lstBtns[0];
                    string href = buttonResultatsNode.Attributes["href"].Value;
                    // For example, "/public/competition/123/view" becomes the id "123".
                    href = href.Replace("/public/competition/", "").Replace("/view", "");
                    // Follows a fixed path from the button to the cell holding the club;
                    // PreviousSibling also counts text nodes, so the path depends on the page's
                    // exact whitespace layout.
                    string clubTxt = buttonResultatsNode.ParentNode.ParentNode.PreviousSibling.ParentNode.PreviousSibling.PreviousSibling.PreviousSibling.PreviousSibling.InnerText.Trim();
                    // IndexOf returns -1 when there is no space, and Max turns that into 0.
                    int ind = Math.Max(clubTxt.IndexOf(' '), 0);
                    // Drops the first word of the cell; the kept text starts with the space. Text
                    // with no space is kept whole.
                    string club = clubTxt.Substring(ind, clubTxt.Length - ind);

                    ConcoursResultat concoursResultat = new ConcoursResultat(href);

                    concoursResultat.Club = club;


                    concoursResultatList.Add(concoursResultat);
                }
            }
            return concoursResultatList;
        }

        public static async Task<string> GetHtmlResult(string url, bool results)
        {
            // A new HttpClient is created for each call; EnsureSuccessStatusCode throws
            // HttpRequestException on an error status.
            using var client = new HttpClient();
            using var response = await client.GetAsync(url);

            response.EnsureSuccessStatusCode();
            string responseBody = await response.Content.ReadAsStringAsync();
            // Escaped quotes become single quotes, so the JSON string stays valid for the
            // deserialization below. Each pair of spaces is collapsed once, so four spaces become
            // two.
            responseBody = responseBody.Replace("\\u003C", "<").Replace("\\u003E", ">").Replace("\\u0022", "\'").Replace("\\n", "").Replace("  ", " ").Replace("\\/", "/");
            if (results)
            {
                // Every value in the JSON object must be a string, and a missing html key throws
                // KeyNotFoundException.
                var deserializedResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseBody);
                responseBody = deserializedResponse["html"];
            }
            return responseBody;
        }

        private static string GetUrlFromInfos(string departement, DateTime startTime)
        {
            string date = startTime.ToString("dd/MM/yyyy");
            string saison = GetSaisonFromDate(startTime);

            // Pads the department to three characters; for example, "1" becomes "001", "13"
            // becomes "013" and "2A" becomes "02A".
            if (departement.Length == 1)
            {
                departement = "0" + departement;
            }
            if (departement.Length == 2)
            {
                departement = "0" + departement;
            }

            return PetanqueCalendriers.Models.SheetsApi.ApiKey.ResultatsBase + "/public/list_comp/search?appbundle_competition_public_search[dateFrom]=" + date + "&appbundle_competition_public_search[dateTo]=" + date + "&appbundle_competition_public_search[number]=&appbundle_competition_public_search[club]=&appbundle_competition_public_search[commite]=" + departement + "&appbundle_competition_public_search[season]=" + saison;
        }

        /// <summary>
        /// November and December belong to the following season; for example, 15 November 2023
        /// gives "2024", while October stays in its own year.
        /// </summary>
        private static string GetSaisonFromDate(DateTime startTime)
        {

            int year = startTime.Year;
            if (startTime.Month > 10)
            {
                year++;
            }
            return year.ToString();
        }
    }
}
