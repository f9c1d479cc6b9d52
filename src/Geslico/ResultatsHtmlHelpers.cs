/*
 * Plain data types for parsed results: a player row with licence, names, club and two point
 * strings, and a level that groups players under its header text.
 */
using HtmlAgilityPack;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace PetanqueCalendriers.Geslico
{
    /// <summary>
    /// All values are stored as the trimmed cell text, so points remain strings.
    /// </summary>
    public class JoueurGeslico
    {
        public JoueurGeslico(string numeroLicence, string nom, string prenom, string club, string pointsCat, string pointsDiv)
        {
            NumeroLicence = numeroLicence;
            Nom = nom;
            Prenom = prenom;
            Club = club;
            PointsCat = pointsCat;
            PointsDiv = pointsDiv;
        }

        public string NumeroLicence { get; set; }
        public string Nom { get; set; }
        public string Prenom { get; set; }
        public string Club { get; set; }
        public string PointsCat { get; set; }
        public string PointsDiv { get; set; }
    }
    public class NiveauResultat
    {
        public NiveauResultat(int level, string text)
        {
            Text = text;
            Level = level;
            Joueurs = new List<JoueurGeslico>();
        }

        public string Text { get; set; }
        /// <summary>
        /// Adds points from the first player with a non-empty PointsCat; for example, "Finale"
        /// becomes "Finale ( Pts Cat : 4, Pts Div : 2 )". PointsDiv comes from that same player
        /// even if it is empty, and Text is returned unchanged when no such player exists.
        /// </summary>
        public string TextWithPoints
        {
            get
            {
                string t = Text;
                if (Joueurs != null && Joueurs.Count > 0)
                {
                    string ptCat = "?";
                    string ptDiv = "?";
                    JoueurGeslico j = Joueurs.Where(joueur => !string.IsNullOrEmpty(joueur.PointsCat)).FirstOrDefault();
                    if (j!=null)
                    {
                        ptCat = j.PointsCat;
                        ptDiv = j.PointsDiv;
                        t += " ( Pts Cat : " + ptCat + ", Pts Div : " + ptDiv + " )";
                    }
                }
                return t;
            }
        }
        /// <summary>
        /// 0-based position of this level in the order its headers appear.
        /// </summary>
        public int Level { get; set; }
        public List<JoueurGeslico> Joueurs { get; set; }
    }
}
