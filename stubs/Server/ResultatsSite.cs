// Stand-in for the federation's results site, computed from the data file resultats.json (past
// competitions: id, committee, date, club, nature, level, category, points grid, and the teams of
// each level by licence; names and clubs come from the players files, Joueurs/*.json). It answers
// the search by committee and day, each competition's results and its detail page, laid out as the
// app's parsers (ResultatsConcoursListApi, ResultatsConcoursDetailsApi) read them.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace PetanqueServer
{
    internal class ResultatsSite
    {
        // Elements are separated by spaces: the app drops the escaped line breaks of the JSON
        // answers, and its parsers step over the blank text between elements.
        private const string Sep = "\n  ";
        private const string RecherchePrefix = "appbundle_competition_public_search";

        private readonly string _dataDir;

        public ResultatsSite(string dataDir)
        {
            _dataDir = dataDir;
        }

        /// <summary>
        /// {"html": …}: a table listing the competitions of the committee (three digits) from
        /// dateFrom to dateTo (dd/MM/yyyy), one row each with its club cell (club number, then
        /// name) two cells before the results button.
        /// </summary>
        public string Recherche(Dictionary<string, string> query)
        {
            query.TryGetValue(RecherchePrefix + "[commite]", out string comite);
            DateTime? du = LireDate(query, "[dateFrom]");
            DateTime? au = LireDate(query, "[dateTo]") ?? du;
            var lignes = new List<string>
            {
                "<table class=\"table table-hover\">",
                "<tr>", "<th>N°</th>", "<th>Date</th>", "<th>Club</th>", "<th>Catégorie</th>", "<th></th>", "</tr>"
            };
            foreach (Competition c in Competitions())
            {
                DateTime date = DateTime.ParseExact(c.date, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                if ((string.IsNullOrEmpty(comite) || c.comite == comite) && (du == null || date >= du) && (au == null || date <= au))
                {
                    lignes.AddRange(new[]
                    {
                        "<tr>",
                        "<td>" + Html(c.id) + "</td>",
                        "<td>" + date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + "</td>",
                        "<td>" + Html(c.numClub + " " + c.club) + "</td>",
                        "<td>" + Html(c.categorie) + "</td>",
                        "<td>", "<div class=\"btn-group\">", "<div class=\"btn-wrap\">",
                        "<a class=\"btn btn-success btn-cons\" href=\"/public/competition/" + Html(c.id) + "/view\">Résultats</a>",
                        "</div>", "</div>", "</td>",
                        "</tr>"
                    });
                }
            }
            lignes.Add("</table>");
            return HtmlEnJson(lignes);
        }

        /// <summary>
        /// {"html": …}: for each level a row whose "text-center" cell is followed by the level
        /// label, then one row per player (team number, licence, name, first name, club, category
        /// and division points). Null for an unknown id.
        /// </summary>
        public string Resultats(string id)
        {
            Competition c = Competitions().FirstOrDefault(comp => comp.id == id);
            if (c == null)
            {
                return null;
            }
            Dictionary<string, JObject> joueurs = Joueurs();
            var lignes = new List<string>
            {
                "<table class=\"table table-condensed\">",
                "<tr>", "<th>Équipe</th>", "<th>Licence</th>", "<th>Nom</th>", "<th>Prénom</th>", "<th>Club</th>", "<th>Pts Cat.</th>", "<th>Pts Div.</th>", "</tr>"
            };
            int numeroEquipe = 0;
            foreach (Niveau niveau in c.niveaux)
            {
                lignes.AddRange(new[]
                {
                    "<tr class=\"niveau\">",
                    "<td class=\"text-center\"><i class=\"fa fa-trophy\"></i></td>",
                    "<td colspan=\"6\">" + Html(niveau.libelle) + "</td>",
                    "</tr>"
                });
                foreach (List<string> equipe in niveau.equipes)
                {
                    numeroEquipe++;
                    foreach (string licence in equipe)
                    {
                        joueurs.TryGetValue(licence, out JObject joueur);
                        lignes.AddRange(new[]
                        {
                            "<tr class=\"joueur\">",
                            "<td>" + numeroEquipe + "</td>",
                            "<td>" + Html(licence) + "</td>",
                            "<td>" + Html((string)joueur?["nom"]) + "</td>",
                            "<td>" + Html((string)joueur?["prenom"]) + "</td>",
                            "<td>" + Html((string)joueur?["nomClub"]) + "</td>",
                            "<td>" + Html(niveau.pointsCat) + "</td>",
                            "<td>" + Html(niveau.pointsDiv) + "</td>",
                            "</tr>"
                        });
                    }
                }
            }
            lignes.Add("</table>");
            return HtmlEnJson(lignes);
        }

        /// <summary>
        /// The detail page: its "bold pull-left text-complete" paragraphs give, in this order, the
        /// number of teams, the club, the date, the nature, the level, the category and the points
        /// grid. Null for an unknown id.
        /// </summary>
        public string Fiche(string id)
        {
            Competition c = Competitions().FirstOrDefault(comp => comp.id == id);
            if (c == null)
            {
                return null;
            }
            var html = new StringBuilder();
            html.Append("<!DOCTYPE html>\n<html lang=\"fr\">\n<head><meta charset=\"utf-8\"><title>Compétition n° " + Html(c.id) + "</title></head>\n<body>\n");
            html.Append("<h1>" + Html(c.nature + " - " + c.club) + "</h1>\n");
            string date = DateTime.ParseExact(c.date, "yyyy-MM-dd", CultureInfo.InvariantCulture).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            string[][] details =
            {
                new[] { "Nombre d'équipes", c.nbEquipes },
                new[] { "Club organisateur", c.club },
                new[] { "Date", date },
                new[] { "Nature", c.nature },
                new[] { "Niveau", c.niveau },
                new[] { "Catégorie", c.categorie },
                new[] { "Grille de points", c.grille }
            };
            foreach (string[] detail in details)
            {
                html.Append("<div class=\"row\">\n  <p class=\"pull-left\">" + Html(detail[0]) + " :</p>\n  <p class=\"bold pull-left text-complete\">" + Html(detail[1]) + "</p>\n</div>\n");
            }
            html.Append("<a href=\"/public/competition/" + Html(c.id) + "/results\">Voir les résultats</a>\n</body>\n</html>\n");
            return html.ToString();
        }

        private List<Competition> Competitions()
        {
            string path = Path.Combine(_dataDir, "resultats.json");
            if (!File.Exists(path))
            {
                return new List<Competition>();
            }
            return JsonConvert.DeserializeObject<List<Competition>>(File.ReadAllText(path));
        }

        /// <summary>
        /// Every player of the players files (a Joueurs folder's own files, not its sub-folders),
        /// by licence.
        /// </summary>
        private Dictionary<string, JObject> Joueurs()
        {
            var joueurs = new Dictionary<string, JObject>();
            foreach (string dir in Directory.GetDirectories(_dataDir, "Joueurs", SearchOption.AllDirectories))
            {
                foreach (string file in Directory.GetFiles(dir, "*.json"))
                {
                    foreach (JObject joueur in JArray.Parse(File.ReadAllText(file)).OfType<JObject>())
                    {
                        string licence = (string)joueur["licence"];
                        if (licence != null)
                        {
                            joueurs[licence] = joueur;
                        }
                    }
                }
            }
            return joueurs;
        }

        private static DateTime? LireDate(Dictionary<string, string> query, string name)
        {
            if (query.TryGetValue(RecherchePrefix + name, out string text)
                && DateTime.TryParseExact(text, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
            {
                return date;
            }
            return null;
        }

        private static string HtmlEnJson(List<string> lignes)
        {
            return JsonConvert.SerializeObject(new Dictionary<string, string> { { "html", string.Join(Sep, lignes) } });
        }

        /// <summary>
        /// Escapes only what HTML needs; accents stay as they are, since the results parser reads
        /// the raw text of the cells.
        /// </summary>
        private static string Html(string text)
        {
            return (text ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }

        private class Competition
        {
            public string id { get; set; }
            public string comite { get; set; }
            public string date { get; set; }
            public string club { get; set; }
            public string numClub { get; set; }
            public string nbEquipes { get; set; }
            public string nature { get; set; }
            public string niveau { get; set; }
            public string categorie { get; set; }
            public string grille { get; set; }
            public List<Niveau> niveaux { get; set; }
        }

        private class Niveau
        {
            public string libelle { get; set; }
            public string pointsCat { get; set; }
            public string pointsDiv { get; set; }
            public List<List<string>> equipes { get; set; }
        }
    }
}
