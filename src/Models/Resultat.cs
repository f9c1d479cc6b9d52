/*
 * Holds one competition result of a player, as Joueur builds it. Its fields are formatted into
 * display strings: the date, the type line, the team count, and the points with their categorised
 * or non-categorised label.
 */
using System;

namespace PetanqueCalendriers.Models
{
    public class Resultat
    {
        public Resultat(DateTime date, string numeroConcours, string jeu, string nature, string niveau, string categorie, string nbEquipes, string clubOrganisateur, string libelleResultat,string points, bool isCategorise)
        {
            Date = date;
            NumeroConcours = numeroConcours;
            Jeu = jeu;
            Nature = nature;
            Niveau = niveau;
            Categorie = categorie;
            NbEquipes = nbEquipes;
            ClubOrganisateur = clubOrganisateur;
            LibelleResultat = libelleResultat;
            Points = points;
            IsCategorise = isCategorise;
        }

        public DateTime Date { get; set; }
        public string NumeroConcours { get; set; }
        public string Jeu { get; set; }
        public string Nature { get; set; }
        public string Niveau { get; set; }
        public string Categorie { get; set; }
        public string NbEquipes { get; set; }
        public string ClubOrganisateur { get; set; }
        public string LibelleResultat { get; set; }
        public string Points { get; set; }
        public bool IsCategorise { get; set; }
        /// <summary>
        /// The format gives a two-digit day, month and year; the '/' in it is the current culture's
        /// date separator.
        /// </summary>
        public string DateText { get => Date.ToString("dd/MM/yy"); }
        public string LibelleType { get => Jeu + " - " + Niveau + " " + Categorie; }
        public string NumeroConcoursText { get => "Concours N° : " + NumeroConcours; }
        /// <summary>
        /// Joins the result label and the team count, e.g. "Finale" with "64" teams gives "Finale -
        /// 64 équipes".
        /// </summary>
        public string LibelleResultatText { get => LibelleResultat + " - " + NbEquipesText; }
        public string NbEquipesText { get => NbEquipes + " équipes"; }
        public string PointsText { get => Points + " " + CategoriseText; }
        public string CategoriseText
        {
            get
            {
                // True only when Points is exactly "1", which selects the singular wording; "01"
                // takes the plural, and "3" categorised gives "3 Points Catégorisés" through
                // PointsText.
                var pluriel = Points == "1";
                if (IsCategorise)
                {
                    if (pluriel)
                        return "Point Catégorisé";
                    return "Points Catégorisés";
                }
                if (pluriel)
                    return "Point Non Catégorisé";
                return "Points Non Catégorisés";
            }
        }
    }
}
