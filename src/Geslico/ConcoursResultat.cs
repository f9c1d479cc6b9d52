/*
 * Holds one competition found on the results site. Its id and club text come from the search list,
 * and the caller's similarity score and list position are set alongside them. The detail fields
 * and per-level results are copied in from a second object built by the details fetch.
 */
using System;
using System.Collections.Generic;

namespace PetanqueCalendriers.Geslico
{
    public class ConcoursResultat
    {
        string _alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        public ConcoursResultat(string id)
        {
            Id = id;
        }

        public string NombreEquipes { get; set; }
        public string Nature { get; set; }
        public string Niveau { get; set; }
        public string Catégorie { get; set; }
        public string GrilleDePoints { get; set; }
        public int Index { get; set; }
        public string Id { get; set; }

        /// <summary>
        /// The displayed title is the Nature value read from the details page.
        /// </summary>
        public string Title => Nature;

        public string Club { get; set; }
        public double Similarity { get; set; }
        public List<NiveauResultat> ResultatsParNiveau { get; internal set; }
        public string ClubDetails { get; internal set; }

        /// <summary>
        /// Copies every field except Index and Similarity, so the ranking values set by the caller
        /// survive; Club is overwritten with the source's value too.
        /// </summary>
        internal void LoadFrom(ConcoursResultat concoursResultat)
        {
            Id = concoursResultat.Id; ResultatsParNiveau = concoursResultat.ResultatsParNiveau;
            ClubDetails = concoursResultat.ClubDetails;
            Club = concoursResultat.Club;
            GrilleDePoints = concoursResultat.GrilleDePoints;
            Catégorie = concoursResultat.Catégorie;
            Niveau = concoursResultat.Niveau;
            Nature = concoursResultat.Nature;
            NombreEquipes = concoursResultat.NombreEquipes;
        }
    }
}
