/*
 * Holds one club's contact details, ranking text and points, and exposes derived flags and labels
 * for binding. The long constructor normalizes Ville and Departement, stores every argument and
 * rounds the points-per-player value to four places. Most Has… properties test one text field for
 * null or empty, and the label properties put fixed French text in front of a field.
 * NbPointsNumber and ClassementDepAsNumber turn stored text into integers and fall back to 0.
 * ToJson serializes the whole object with Json.NET.
 */
using Newtonsoft.Json;
using PetanqueCalendriers.Models;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace PetanqueCalendriers
{
    /// <summary>
    /// Derives from the view-model base class, but its auto-properties raise no change
    /// notifications of their own.
    /// </summary>
    public class Club : PetanqueCalendriers.ViewModels.BaseViewModel
    {
        public Club()
        {

        }

        /// <summary>
        /// Takes every field as text except the player count and the points per player;
        /// ImageLogoClub is not among the arguments and stays unset.
        /// </summary>
        public Club(string club, string ligue, string departement, string numclub, string email, string adresseclub, string adresseterrain, string president, string telpresident, string ville, string codepostal, string emailpresident, string liensiteinternetoufacebook, string autresinfos, string telephone, string nomcomite, string nomregion, string classementNational, string nbPoints, string classementDep, string classementReg, int nbJoueurs, decimal pointsParJoueur)
        {
            if (!string.IsNullOrEmpty(ville))
            {
                ville = ville.ToUpper();
            }

            if (!string.IsNullOrEmpty(departement))
            {
                // Drops the first character, so an input such as "013" is stored as "13"; a
                // one-character value becomes empty.
                departement = departement.Substring(1);
            }
            try
            {
                this.ClubNom = club;
                this.Ligue = ligue;
                this.Departement = departement;
                this.NumClub = numclub;
                this.Email = email;
                this.AdresseClub = adresseclub;
                this.AdresseTerrain = adresseterrain;
                this.President = president;
                this.TelPresident = telpresident;
                this.Ville = ville;
                this.CodePostal = codepostal;
                this.EmailPresident = emailpresident;
                this.Lien = liensiteinternetoufacebook;
                this.AutresInfos = autresinfos;
                this.Telephone = telephone;
                this.NomComite = nomcomite;
                this.NomRegion = nomregion;

                this.NbPoints = nbPoints;
                this.ClassementDep = classementDep;
                this.ClassementReg = classementReg;
                this.NbJoueurs = nbJoueurs;
                this.ClassementNational = classementNational;
                // Rounded to four decimal places only here, e.g. 12.345678 becomes 12.3457; values
                // assigned later through the property are stored as given.
                this.PointsParJoueur = Math.Round(pointsParJoueur, 4);
            }
            catch (Exception)
            {
            }
        }

        public string ClubNom { get; set; }
        public string Ligue { get; set; }
        public string Departement { get; set; }
        public string NomComite { get; set; }
        public string NomRegion { get; set; }
        public string NumClub { get; set; }
        public string Email { get; set; }
        public string AdresseClub { get; set; }
        public string AdresseTerrain { get; set; }
        public string President { get; set; }
        public string TelPresident { get; set; }
        public string Ville { get; set; }
        public string CodePostal { get; set; }
        public string EmailPresident { get; set; }
        public string Lien { get; set; }
        public string ImageLogoClub { get; set; }
        public string AutresInfos { get; set; }
        public string Telephone { get; set; }

        public string ClassementNational { get; set; }

        /// <summary>
        /// Reads ClassementDep as an integer; null, empty or non-numeric text gives 0, which cannot
        /// be told apart from an explicit "0".
        /// </summary>
        public int ClassementDepAsNumber
        {
            get
            {
                if (int.TryParse(ClassementDep, out int val))
                {
                    return val;
                }

                return 0;
            }
        }
        public bool HasClassementNational
        {
            get
            {
                // Only the exact text "0" counts as unranked, so a null or empty
                // ClassementNational still returns true.
                return ClassementNational != "0";
            }
        }

        public string ClassementNationalLabel
        {
            get
            {
                return "Class. National : " + ClassementNational;
            }
        }

        public string RangNationalLabel
        {
            get
            {
                return "#" + ClassementNational;
            }
        }

        public string ClassementDepLabel
        {
            get
            {
                return "Class. Dep : " + ClassementDep;
            }
        }

        public string NbPointsLabel
        {
            get
            {
                // Goes through NbPointsNumber, so the label shows whole points only, e.g. stored
                // "123,75" shows "Points : 123".
                return "Points : " + NbPointsNumber.ToString();
            }
        }

        public string NbPointsParJoueurLabel
        {
            get
            {
                // Rounds again because the property setter does not; ToString follows the current
                // culture, so the decimal separator may be a comma.
                return "Points/Joueur : " + Math.Round(PointsParJoueur, 4).ToString();
            }
        }

        public string ClassementDep { get; set; }
        public string ClassementReg { get; set; }
        public string NbPoints { get; set; }
        public int NbPointsNumber
        {
            get
            {
                try
                {
                    // Commas become dots and the invariant culture reads them, so "123.75" and
                    // "123,75" give 123 under any culture; null or unparsable text gives 0.
                    return (int)Math.Floor(Convert.ToDecimal(NbPoints.Replace(",", "."), CultureInfo.InvariantCulture));
                }
                catch
                {
                    return 0;
                }
            }
        }
        public decimal PointsParJoueurNumber
        {
            get
            {
                return PointsParJoueur;
            }
        }
        public int NbJoueurs { get; set; }
        public decimal PointsParJoueur { get; set; }

        public string ToJson()
        {
            // Json.NET writes every public readable property, so the computed flags and labels
            // appear in the output next to the stored fields.
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// True when either phone number is present; the Et variant below needs both.
        /// </summary>
        public bool HasTelephoneClubOuPresident
        {
            get
            {
                return HasTelephonePresident || HasTelephoneClub;
            }
        }

        public bool HasTelephoneClubEtPresident
        {
            get
            {
                return HasTelephonePresident && HasTelephoneClub;
            }
        }

        public bool HasTelephoneClub
        {
            get
            {
                return !string.IsNullOrEmpty(Telephone);
            }
        }
        public bool HasEmailPresident
        {
            get
            {
                return !string.IsNullOrEmpty(EmailPresident);
            }
        }
        public bool HasPresident
        {
            get
            {
                return !string.IsNullOrEmpty(President);
            }
        }
        public bool HasTelPresident
        {
            get
            {
                return !string.IsNullOrEmpty(TelPresident);
            }
        }
        public bool HasSiteInternet
        {
            get
            {
                return !string.IsNullOrEmpty(Lien);
            }
        }
        public bool HasAdresseClubOuTerrain
        {
            get
            {
                return HasAdresseClub || HasAdresseTerrain;
            }
        }
        public bool HasAdresseClub
        {
            get
            {
                return !string.IsNullOrEmpty(AdresseClub);
            }
        }
        public bool HasAdresseTerrain
        {
            get
            {
                // Also false when the field address has the same text as the club address, so
                // HasAdresseClub and HasAdresseTerrain never both report one shared address.
                return !string.IsNullOrEmpty(AdresseTerrain) && AdresseClub != AdresseTerrain;
            }
        }
        public bool HasVille
        {
            get
            {
                return !string.IsNullOrEmpty(Ville);
            }
        }
        public bool HasTelephonePresident
        {
            get
            {
                return !string.IsNullOrEmpty(TelPresident);
            }
        }
        public bool HasCodePostal
        {
            get
            {
                return !string.IsNullOrEmpty(CodePostal);
            }
        }
        public bool HasNotAdresseClub
        {
            get
            {
                return !HasAdresseClub;
            }
        }
        public bool HasAutresInfos
        {
            get
            {
                return !string.IsNullOrEmpty(AutresInfos);
            }
        }

        public bool IsFirstInDep
        {
            get
            {
                // Ranks are compared as exact text, so "01" or " 1" do not count as first;
                // ClassementDepAsNumber gives the numeric reading.
                return ClassementDep == "1";
            }
        }

        public bool IsSecondInDep
        {
            get
            {
                return ClassementDep == "2";
            }
        }

        public bool IsThirdInDep
        {
            get
            {
                return ClassementDep == "3";
            }
        }
    }
}
