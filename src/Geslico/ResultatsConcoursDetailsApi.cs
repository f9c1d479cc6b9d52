/*
 * Loads one competition's results from two pages of the results site. Get fills a fresh
 * ConcoursResultat from the results page first, which comes back as JSON with an html field, and
 * then from the view page. In the results table, each row containing a td with class text-center
 * opens a NiveauResultat. The player rows after that row are parsed cell by cell into
 * JoueurGeslico entries. Failures on the view page are logged and leave fields unset, while
 * failures on the results page propagate to the caller.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace PetanqueCalendriers.Geslico
{
    public class ResultatsConcoursDetailsApi
    {
        /// <summary>
        /// An exception from LoadResultats escapes before LoadDetails runs;
        /// ResultatsConcoursListApi.Get catches it per competition.
        /// </summary>
        public static async Task<ConcoursResultat> Get(string id)
        {
            ConcoursResultat concoursResultat = new ConcoursResultat(id);
            await LoadResultats(id, concoursResultat);
            await LoadDetails(id, concoursResultat);
            return concoursResultat;
        }

        private static async Task LoadDetails(string id, ConcoursResultat concoursResultat)
        {
            try
            {

                // Passing false keeps the raw body, since the view page is HTML rather than the
                // JSON wrapper.
                var html = await ResultatsConcoursListApi.GetHtmlResult(PetanqueCalendriers.Models.SheetsApi.ApiKey.ResultatsBase + "/public/competition/" + id + "/view", false);
                List<HtmlNode> htmlNodesDetails = GetTableDetailHtmlNode(html);

                // The fields are taken by position among the bold paragraphs: 0, 1, 3, 4, 5 and 6.
                // Position 2 is not read.
                concoursResultat.NombreEquipes = GetValueAt(htmlNodesDetails, 0);

                concoursResultat.ClubDetails = GetValueAt(htmlNodesDetails, 1);

                concoursResultat.Nature = GetValueAt(htmlNodesDetails, 3);

                concoursResultat.Niveau = GetValueAt(htmlNodesDetails, 4);

                concoursResultat.Catégorie = GetValueAt(htmlNodesDetails, 5);

                concoursResultat.GrilleDePoints = GetValueAt(htmlNodesDetails, 6);

            }
            catch (Exception ex)
            {
                // The error is only logged; fields assigned before the failure keep their values
                // and the rest stay null.
                Console.WriteLine(ex.Message);
            }

        }

        private static List<HtmlNode> GetTableDetailHtmlNode(string htmlDetails)
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(htmlDetails);
            // The class must equal this full string exactly for a paragraph to count.
            return HtmlHelper.FindSubElementsWithAttribute(doc.DocumentNode, "p", "class", "bold pull-left text-complete");
        }

        /// <summary>
        /// Returns "?" whenever the position is missing; for example, with 5 nodes, position 6
        /// gives "?".
        /// </summary>
        private static string GetValueAt(List<HtmlNode> htmlNodesDetails, int level)
        {
            try
            {
                if (htmlNodesDetails != null && htmlNodesDetails.Count > level)
                {
                    return HtmlHelper.ConvertToText(htmlNodesDetails[level].InnerText);
                }
                return "?";
            }
            catch
            {
                return "?";
            }
        }

        private static async Task LoadResultats(string id, ConcoursResultat concoursResultat)
        {
            // Passing true unwraps the html field from the JSON response.
            var html = await ResultatsConcoursListApi.GetHtmlResult(PetanqueCalendriers.Models.SheetsApi.ApiKey.ResultatsBase + "/public/competition/" + id + "/results", true);
            List<NiveauResultat> resultatsTotal = GetNiveauxFromHtml(html);

            concoursResultat.ResultatsParNiveau = resultatsTotal;
        }

        private static List<NiveauResultat> GetNiveauxFromHtml(string htmlBody)
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(htmlBody);
            List<NiveauResultat> lstNiveauxResultats = new List<NiveauResultat>();
            HtmlNode rowNode;
            // Each matching cell marks a level header row, and the level list follows document
            // order.
            List<HtmlNode> resultatsTexts = HtmlHelper.FindSubElementsWithAttribute(doc.DocumentNode, "td", "class", "text-center");
            foreach (HtmlNode resultatText in resultatsTexts)
            {
                rowNode = resultatText.ParentNode;
                // ChildNodes counts text nodes as well as cells; a row with fewer than four
                // children throws here and stops the whole load.
                string txt = rowNode.ChildNodes[3].InnerText;
                // Level is the 0-based position of this header among the levels.
                NiveauResultat niveau = new NiveauResultat(lstNiveauxResultats.Count, txt);
                lstNiveauxResultats.Add(niveau);
                AddJoueursFromNiveauRowNode(niveau, rowNode);
            }
            return lstNiveauxResultats;
        }

        private static void AddJoueursFromNiveauRowNode(NiveauResultat niveauResultat, HtmlNode niveauRowNode)
        {
            // Each step moves two siblings to skip the text node between rows; the first row after
            // the header is taken as a player row without checking its class.
            HtmlNode rowNode = niveauRowNode.NextSibling.NextSibling;
            JoueurGeslico j = GetJoueurFromNode(rowNode);
            if (j != null)
            {
                niveauResultat.Joueurs.Add(j);
            }

            // Following rows belong to this level while their class contains the first player
            // row's class (an empty class matches every row) and up to the next level header.
            string currentClass = rowNode.GetAttributeValue("class", "");
            rowNode = rowNode.NextSibling.NextSibling;
            while (rowNode != null && rowNode.GetAttributeValue("class", "").Contains(currentClass)
                && HtmlHelper.FindSubElementsWithAttribute(rowNode, "td", "class", "text-center").Count == 0)
            {
                // As for the first row, a failed parse adds no player.
                j = GetJoueurFromNode(rowNode);
                if (j != null)
                {
                    niveauResultat.Joueurs.Add(j);
                }
                rowNode = rowNode.NextSibling.NextSibling;
            }
        }

        private static JoueurGeslico GetJoueurFromNode(HtmlNode node)
        {
            try
            {
                // The licence number is the fourth sibling from the first child, and each
                // following field sits two siblings further along.
                HtmlNode licenseNode = node.ChildNodes[0].NextSibling.NextSibling.NextSibling;
                string numeroLicense = licenseNode.InnerText.Trim();

                HtmlNode nameNode = licenseNode.NextSibling.NextSibling;
                string name = nameNode.InnerText.Trim();

                HtmlNode firstNameNode = nameNode.NextSibling.NextSibling;
                string firstName = firstNameNode.InnerText.Trim();

                HtmlNode clubNode = firstNameNode.NextSibling.NextSibling;
                string clubName = clubNode.InnerText.Trim();

                HtmlNode pointsCatNode = clubNode.NextSibling.NextSibling;
                string pointsCat = pointsCatNode.InnerText.Trim();

                HtmlNode pointsDivNode = pointsCatNode.NextSibling.NextSibling;
                string pointsDiv = pointsDivNode.InnerText.Trim();
                return new JoueurGeslico(numeroLicense, name, firstName, clubName, pointsCat, pointsDiv);
            }
            catch
            {
                // Any missing node or other failure yields null, and the callers then add no
                // player for that row.
                return null;
            }
        }
    }
}
