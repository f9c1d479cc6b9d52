/*
 * Holds one licensed player and derives display values from the stored fields: padded licence and
 * club numbers, an age band, labels for sex and classification, and points as an integer. The
 * constructor copies the arguments and turns each ResultatObject into a Resultat, so Resultats
 * starts as a list, empty when none are given.
 */
using PetanqueCalendriers.Models.SheetsApi;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PetanqueCalendriers.Models
{
    public class Joueur
    {
        public Joueur(string licence,
        string nom,
        string prenom,
        DateTime date,
        string sexe,
        string comite,
        string numClub,
        string nomClub,
        string classification,
        string anneeReprise,
        string position,
        string nationalite,
        string visteMedicale,
        string lienPhoto,
        string pointsNonCategorises,
        string pointsCategorises,
        string pointsTotaux,
        List<ResultatObject> resultats
            )
        {
            // Pads the licence to eight digits with leading zeros, e.g. "12345" becomes
            // "00012345". A null licence throws here, and JoueursFactory's catch then skips that
            // player.
            Licence = licence.PadLeft(8, '0');
            Nom = nom;
            Prenom = prenom;
            Date = date;
            Sexe = sexe;
            Comite = comite;
            NumClub = numClub;
            NomClub = nomClub;
            Classification = classification;
            AnneeReprise = anneeReprise;
            Position = position;
            Nationalite = nationalite;
            VisteMedicale = visteMedicale;
            LienPhoto = lienPhoto;
            PointsCategorises = pointsCategorises;
            PointsNonCategorises = pointsNonCategorises;
            PointsTotaux = pointsTotaux;
            Resultats = new List<Resultat>();
            if(resultats != null)
            {
                foreach (ResultatObject resultatObject in resultats)
                {
                    // A result counts as categorised only when its jeu is exactly "PETANQUE"; any
                    // other game or casing gives non-categorised points.
                    Resultat resultat = new Resultat(resultatObject.date, resultatObject.numeroConcours, resultatObject.jeu, resultatObject.nature, resultatObject.niveau, resultatObject.categorie, resultatObject.nbEquipes, resultatObject.clubOrganisateur, resultatObject.libelleResultat, resultatObject.points, resultatObject.jeu == "PETANQUE");
                    Resultats.Add(resultat);
                }
            }
        }

        /// <summary>
        /// True as soon as the player has at least one result, whatever the points of those
        /// results.
        /// </summary>
        public bool HasPoints { get => Resultats.Count > 0; }
        public string NomPrenom
        {
            get
            {
                return Nom + " " + Prenom;
            }
        }
        public List<Resultat> Resultats { get; set; }
        public string Licence { get; set; }
        public string Nom { get; set; }
        public string Prenom { get; set; }
        public DateTime Date { get; set; }
        public int AgeDansLannee
        {
            get
            {
                // Uses only years and ignores month and day. A player gets the same age all
                // through the current year: the age reached on that year's birthday.
                return DateTime.Now.Year - Date.Year;
            }
        }
        public string CategorieAge
        {
            get
            {
                // Maps the year-based age to a band, e.g. a player born 13 years before the
                // current year gives "Cadet 2". Ages 18 to 59 are all "Senior", and 60 and over
                // share one label.
                if (AgeDansLannee < 8)
                    return "Benjamin";
                else if (AgeDansLannee == 8)
                    return "Benjamin Dernière Année";
                else if (AgeDansLannee == 9)
                    return "Minime 1";
                else if (AgeDansLannee == 10)
                    return "Minime 2";
                else if (AgeDansLannee == 11)
                    return "Minime 3";
                else if (AgeDansLannee == 12)
                    return "Cadet 1";
                else if (AgeDansLannee == 13)
                    return "Cadet 2";
                else if (AgeDansLannee == 14)
                    return "Cadet 3";
                else if (AgeDansLannee == 15)
                    return "Junior 1";
                else if (AgeDansLannee == 16)
                    return "Junior 2";
                else if (AgeDansLannee == 17)
                    return "Junior 3";
                else if (AgeDansLannee > 17 && AgeDansLannee < 60)
                    return "Senior";
                else if (AgeDansLannee >= 60)
                    return "+ de 60 ans";

                return "?";
            }
        }
        public string Sexe { get; set; }

        public string SexeLabel
        {
            get
            {
                // Any value other than "M" or "F", including null, gives an empty label.
                switch (Sexe)
                {
                    case "M":
                        return "HOMMES";
                    case "F":
                        return "FEMMES";
                    default:
                        return "";
                }
            }
        }
        public string SexeLabel2
        {
            get
            {
                switch (Sexe)
                {
                    case "M":
                        return "MASCULINS";
                    case "F":
                        return "FEMININES";
                    default:
                        return "";
                }
            }
        }

        public string Comite { get; set; }
        public string NumClub { get; set; }
        /// <summary>
        /// Joins the comité padded to three digits and the club number padded to four, e.g. comité
        /// "13" and club "45" give "0130045". Both must be non-null, or the getter throws.
        /// </summary>
        public string NumeroClubLong { get => Comite.PadLeft(3, '0') + NumClub.PadLeft(4, '0'); }
        public string NomClub { get; set; }
        public string Classification { get; set; }
        public string ClassificationLong
        {
            get
            {
                // "H", "P" and "E" map to their names; null or any other code reads as not
                // classified.
                switch (Classification)
                {
                    case "H":
                        return "Honneur";
                    case "P":
                        return "Promotion";
                    case "E":
                        return "Elite";
                    default:
                        return "Non Classé";
                }
            }
        }
        public string AnneeReprise { get; set; }
        public string Position { get; set; }
        public string Nationalite { get; set; }
        public string VisteMedicale { get; set; }
        public string LienPhoto { get; set; }
        public string PointsTotaux { get; set; }
        public string PointsNonCategorises { get; set; }
        public string PointsCategorises { get; set; }
        public int PointsAsInt
        {
            get
            {
                // Reads PointsCategorises as an integer; text that Convert.ToInt32 rejects, such
                // as "12.5" or letters, yields 0 instead of throwing.
                try
                {
                    return Convert.ToInt32(PointsCategorises);
                }
                catch
                {
                    return 0;
                }
            }
        }

        public bool IsTop25 { get; set; }

        public Color Color { get; set; }

        public bool IsTopElite { get; internal set; }
    }
}
