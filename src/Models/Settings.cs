/*
 * Holds the app-wide user settings (country, chosen departments, saved competitions and
 * subscription state) in one instance, created on first use and reached through Instance. On
 * creation it reads persisted values from Xamarin.Forms Application.Current.Properties, fills in
 * defaults, and derives the selected department list and its dash-joined text through
 * InitSettings. Each of the five department and country setters reruns InitSettings from the
 * backing fields when its value changes, then writes every field back with SaveSettings. Saved
 * competitions are kept as JSON strings keyed by competition key and persisted on their own.
 * LoadAutorizedDepartments must have filled AutorizedDepartments before CustomDepartments is set,
 * because that setter filters against the list.
 */
using Newtonsoft.Json.Linq;
using PetanqueCalendriers.Models.SheetsApi;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace PetanqueCalendriers.Models
{
    public class Settings
    {
        /// <summary>
        /// Created on the first read of Instance and shared by every caller after that.
        /// </summary>
        private static Settings _singleton;
        private string _mainDepartment;
        private bool _withLimitrophes;
        private string _customDepartments;
        private bool _customDepartmentsMode;
        private string _pays;
        private DateTime _subExpirationDate;
        private bool _hasPurchasedSub;

        private Settings()
        {
            // Any exception during loading or set-up is swallowed, so the instance still exists
            // and keeps whatever fields were set before the failure.
            try
            {
                // Both collections exist before LoadSettings runs, so a value missing from storage
                // leaves them empty rather than null. LoadSettings may replace MesConcours with
                // the stored dictionary.
                SelectedDepartmentsList = new List<string>();
                MesConcours = new Dictionary<string, string>();
                LoadSettings();
                // A country absent from storage falls back to the French pétanque label, which
                // TextesDepartements then reads as department wording.
                if (string.IsNullOrEmpty(Pays))
                {
                    _pays = "France - Pétanque";
                }
                TextesDepartements = new TextesDepartements(Pays);
                // With no stored main department, no selection is derived here.
                // SelectedDepartmentsList stays empty and DepartmentsListAsOneString stays null,
                // even when custom mode and a custom list were stored.
                if (_mainDepartment != null)
                    InitSettings(_mainDepartment, _withLimitrophes, _customDepartmentsMode, _customDepartments);
            }
            catch { }
        }

        public async System.Threading.Tasks.Task LoadAutorizedCountries()
        {
            // Fetched only while null, so later calls keep the first list.
            if (AutorizedCountries == null)
            {
                AutorizedCountries = await ApiPays.GetNomsPaysList();
            }
        }
        public async System.Threading.Tasks.Task LoadAutorizedDepartments()
        {
            // Kept until the Pays setter resets it to null, which makes the next call fetch the
            // new country's list.
            if (AutorizedDepartments == null)
            {
                AutorizedDepartments = await ApiPays.GetNomsDepartementsList(Pays);
                // Sorted with the default string comparer, so zero-padded codes such as "05" come
                // before "64".
                AutorizedDepartments.Sort();
            }
        }
        #region MesConcours

        internal void SaveConcours(Concours concours)
        {
            // A competition with data replaces any earlier entry under its key; one without data
            // is dropped from the saved set.
            if (concours.HasData)
            {
                var concoursAsJson = concours.ToJson();
                var key = concours.Key;

                // Dictionary.Add throws on an existing key, hence the removal first.
                if (MesConcours.ContainsKey(key))
                {
                    MesConcours.Remove(key);
                }
                MesConcours.Add(key, concoursAsJson);
            }
            else
            {
                // Remove on an absent key just returns false, so unsaving an unknown competition
                // changes nothing before the save.
                Instance.MesConcours.Remove(concours.Key);
            }
            // The whole dictionary is rewritten on each call, whichever branch ran.
            SaveMesConcours();
        }

        public void SaveMesConcours()
        {
            try
            {
                // Stored as one JSON string mapping each key to the competition's JSON;
                // LoadSettings reads it back under the same key. Any failure is swallowed and
                // nothing is stored.
                Application.Current.Properties["mesConcours"] = Newtonsoft.Json.JsonConvert.SerializeObject(MesConcours);
            }
            catch
            {
            }
        }

        public List<Concours> GetMesConcoursAsList()
        {
            var retcoursList = new List<Concours>();
            // Values are copied first and each is deserialized in turn, so the result follows the
            // dictionary's enumeration order rather than any date order.
            var listOfConcoursAsJson = new List<string>(MesConcours.Values);
            Concours concours = null;
            foreach (var concoursAsJson in listOfConcoursAsJson)
            {
                concours = Newtonsoft.Json.JsonConvert.DeserializeObject<Concours>(concoursAsJson);
                retcoursList.Add(concours);
            }
            return retcoursList;
        }
        #endregion

        #region Fields

        #endregion

        #region Interface publique

        /// <summary>
        /// Rebuilds SelectedDepartmentsList and DepartmentsListAsOneString from the values passed
        /// in. Outside custom mode and without neighbours, department "64" gives ["64"] and "64",
        /// while a null department gives an empty list and "". In custom mode, "33-40-64" gives
        /// ["33","40","64"] and makes "33" the main department.
        /// </summary>
        private void InitSettings(string department, bool withLimitrophes, bool customDepartmentsMode, string customDepartments)
        {
            try
            {
                if (!customDepartmentsMode)
                {
                    if (withLimitrophes)
                    {
                        // The neighbour list comes from Concours and replaces the selection
                        // outright.
                        SelectedDepartmentsList = Concours.GetDepartementAvecLimitrophes(Pays, department);
                    }
                    else
                    {
                        SelectedDepartmentsList = new List<string>();
                        if (department != null)
                        {
                            SelectedDepartmentsList.Add(department);
                        }
                    }
                    // Derived from the list just built, so in automatic mode the two always match.
                    DepartmentsListAsOneString = GetDepartmentsListAsOneString(SelectedDepartmentsList);
                }
                else if (customDepartments != null)
                {
                    DepartmentsListAsOneString = customDepartments;
                    SelectedDepartmentsList = new List<string>(DepartmentsListAsOneString.Split('-'));
                    // Goes through the MainDepartment setter. When the value differs, the setter
                    // reruns InitSettings, which takes this same branch, finds the value
                    // unchanged, and returns; all settings are then saved.
                    MainDepartment = SelectedDepartmentsList[0];
                }
                else
                {
                    // Custom mode without any custom text leaves an empty selection, shown empty.
                    SelectedDepartmentsList = new List<string>();
                    DepartmentsListAsOneString = "";
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Maps a competition key to that competition's JSON text, as written by SaveConcours.
        /// </summary>
        public Dictionary<string, string> MesConcours { get; set; }

        public string MainDepartment
        {
            get => _mainDepartment;
            // Only a real change triggers the rebuild and save. In custom mode with a custom list,
            // the rebuild overwrites the new value with the list's first entry.
            set
            {
                if (_mainDepartment != value)
                {
                    _mainDepartment = value;
                    InitSettings(_mainDepartment, WithLimitrophes, _customDepartmentsMode, _customDepartments);
                    SaveSettings();
                }
            }
        }

        public bool CustomDepartmentsMode
        {
            get => _customDepartmentsMode;
            set
            {
                // Switching mode rebuilds from the stored main department or from the stored
                // custom text, so both are kept while the other mode is active.
                if (_customDepartmentsMode != value)
                {
                    _customDepartmentsMode = value;
                    InitSettings(_mainDepartment, _withLimitrophes, _customDepartmentsMode, _customDepartments);
                    SaveSettings();
                }
            }
        }

        /// <summary>
        /// Settés que si CustomDepartmentsMode est true
        /// </summary>
        public string CustomDepartments
        {
            get => _customDepartments;
            set
            {
                if (_customDepartments != value)
                {
                    // The value is normalised before it is stored, so the getter can return
                    // different text: "5-64-5" becomes "05-64" when both codes are authorised. The
                    // change test compares the raw value, so setting "5" twice normalises and
                    // saves twice.
                    _customDepartments = AjouterZeroAuxDepartementsEtSupprimerNonAutorisés(value);
                    InitSettings(_mainDepartment, _withLimitrophes, _customDepartmentsMode, _customDepartments);
                    SaveSettings();
                }
            }
        }

        public string Pays
        {
            get => _pays;
            set
            {
                // Changing country clears the authorised departments, the main department and the
                // typed list and rebuilds from nothing, so selections never carry across countries.
                if (_pays != value)
                {
                    _pays = value;
                    TextesDepartements.Pays = value;
                    // Setting this to null makes LoadAutorizedDepartments fetch the new country's
                    // list on its next call.
                    AutorizedDepartments = null;
                    _mainDepartment = null;
                    _customDepartments = null;
                    // In custom mode, or outside it without neighbours, these nulls yield an empty
                    // selection.
                    InitSettings(null, _withLimitrophes, _customDepartmentsMode, null);
                    SaveSettings();
                }
            }
        }

        /// <summary>
        /// Used just if _customDepartment false
        /// </summary>
        public bool WithLimitrophes
        {
            get => _withLimitrophes;
            set
            {
                // In custom mode the flag is saved, but the selection is rebuilt from the custom
                // text and does not use it.
                if (_withLimitrophes != value)
                {
                    _withLimitrophes = value;
                    InitSettings(_mainDepartment, _withLimitrophes, _customDepartmentsMode, _customDepartments);
                    SaveSettings();
                }
            }
        }

        public static Settings Instance
        {
            get
            {
                // The constructor loads persisted settings, so stored values are read only if
                // Application.Current exists at the first access.
                if (_singleton == null)
                {
                    _singleton = new Settings();
                }
                return _singleton;
            }
        }
        /// <summary>
        /// Dash-joined form of the selection, e.g. "33-40-64"; null until InitSettings runs.
        /// </summary>
        public string DepartmentsListAsOneString { get; internal set; }
        public List<string> SelectedDepartmentsList { get; set; }

        /// <summary>
        /// Liste des départements entre lesquels l'utilisateur peut choisir
        /// </summary>
        public List<string> AutorizedDepartments { get; set; }

        /// <summary>
        /// Liste des pays entre lesquels l'utilisateur peut choisir
        /// </summary>
        public List<string> AutorizedCountries { get; set; }
        public TextesDepartements TextesDepartements { get; internal set; }
        /// <summary>
        /// Needs both the purchase flag and an expiry later than now. DateTime comparison ignores
        /// Kind, so SubExpirationDate is compared as if it were UTC.
        /// </summary>
        public bool IsSubscriptionValid => HasPurchasedSub && SubExpirationDate > DateTime.UtcNow;
        /// <summary>
        /// Saves all settings on change; this setter does not touch App.ShowPub.
        /// </summary>
        public DateTime SubExpirationDate { get => _subExpirationDate; set {
                if (_subExpirationDate != value)
                {
                    _subExpirationDate = value;
                    SaveSettings();
                }
            } }
        public bool HasPurchasedSub { get => _hasPurchasedSub; set {
                if (_hasPurchasedSub != value)
                {
                    _hasPurchasedSub = value;
                    SaveSettings();
                }
            } }
        #endregion

        #region Methods

        /// <summary>
        /// Joins with '-': ["33","40"] gives "33-40" and an empty list gives "". A null list makes
        /// string.Join throw, and the fixed value "64" is returned instead.
        /// </summary>
        public static string GetDepartmentsListAsOneString(List<string> selectedDepartmentsList)
        {
            try
            {
                return string.Join("-", selectedDepartmentsList);
            }
            catch { return "64"; }
        }

        public static List<string> GetDepartmentsStringAsList(string departmentsAsOneString)
        {
            // Null or empty text gives an empty list; splitting "" would give one empty entry
            // instead.
            if (!string.IsNullOrEmpty(departmentsAsOneString))
            {
                return new List<string>(departmentsAsOneString.Split('-'));
            }
            return new List<string>();
        }

        /// <summary>
        /// Ajoute un 0 devant les départements d'un chiffre et ne retourne que les départements du compte
        /// </summary>
        private string AjouterZeroAuxDepartementsEtSupprimerNonAutorisés(string value)
        {
            // Each dash-separated code is padded, checked against AutorizedDepartments and kept
            // once, in input order. With "05" and "64" authorised, "5-64-5-99" gives "05-64". Both
            // value and AutorizedDepartments are dereferenced, so neither may be null.
            var departements = value.Split('-');
            var ret = new List<string>();
            string deptToAdd;
            foreach (var dept in departements)
            {
                deptToAdd = dept;
                // Only single-character codes are padded: "5" becomes "05", while "64" passes
                // unchanged.
                if (dept.Length == 1)
                {
                    deptToAdd = dept.Insert(0, "0");
                }

                if (AutorizedDepartments.Contains(deptToAdd) && !ret.Contains(deptToAdd))
                {
                    ret.Add(deptToAdd);
                };
            }
            return string.Join("-", ret);
        }
        private void SaveSettings()
        {
            try
            {
                // These keys must match those read in LoadSettings; MesConcours is written
                // separately by SaveMesConcours.
                Application.Current.Properties["mainDepartment"] = _mainDepartment;
                Application.Current.Properties["withLimitrophes"] = _withLimitrophes;
                Application.Current.Properties["customDepartments"] = _customDepartments;
                Application.Current.Properties["customDepartmentsMode"] = _customDepartmentsMode;
                Application.Current.Properties["pays"] = _pays;

                // The DateTime and bool values are stored as objects and cast straight back when
                // loading.
                Application.Current.Properties["subExpirationDate"] = _subExpirationDate;
                Application.Current.Properties["hasPurchasedSub"] = _hasPurchasedSub;
            }
            catch { }
        }

        private void LoadSettings()
        {
            try
            {
                // Each key is read only when present, so a missing key keeps the field's default.
                // All reads share one try block, so a value of the wrong type stops every read
                // after it.
                if (Application.Current.Properties.ContainsKey("pays"))
                {
                    _pays = Application.Current.Properties["pays"] as string;
                    // A stored plain "France", or a null value, is mapped to the full French
                    // pétanque label.
                    if (_pays == "France" || _pays == null)
                    {
                        _pays = "France - Pétanque";
                    }
                }
                if (Application.Current.Properties.ContainsKey("mainDepartment"))
                {
                    _mainDepartment = Application.Current.Properties["mainDepartment"] as string;
                }

                if (Application.Current.Properties.ContainsKey("withLimitrophes"))
                {
                    _withLimitrophes = (bool)Application.Current.Properties["withLimitrophes"];
                }

                if (Application.Current.Properties.ContainsKey("customDepartments"))
                {
                    _customDepartments = Application.Current.Properties["customDepartments"] as string;
                }

                if (Application.Current.Properties.ContainsKey("customDepartmentsMode"))
                {
                    _customDepartmentsMode = (bool)Application.Current.Properties["customDepartmentsMode"];
                }

                if (Application.Current.Properties.ContainsKey("mesConcours"))
                {
                    // Replaces the empty dictionary created in the constructor with the stored
                    // one.
                    MesConcours = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Application.Current.Properties["mesConcours"] as string);
                }

                if (Application.Current.Properties.ContainsKey("subExpirationDate"))
                {
                    _subExpirationDate = (DateTime)Application.Current.Properties["subExpirationDate"];
                }

                if (Application.Current.Properties.ContainsKey("hasPurchasedSub"))
                {
                    _hasPurchasedSub = (bool)Application.Current.Properties["hasPurchasedSub"];
                }

                //C'est un bon paiement
                if (IsSubscriptionValid)
                {
                    // Ads are switched off here, at load time, when the stored purchase is still
                    // valid.
                    App.ShowPub = false;
                }

            }
            catch { }
        }
        #endregion
    }
    /// <summary>
    /// Supplies French UI labels that read as departments when the country name contains "france"
    /// in any case, and as leagues otherwise. Each property chooses its pair through IsDepartement
    /// on every read.
    /// </summary>
    public class TextesDepartements
    {
        private const string _departementMajusculePremiereLettre = "Département";
        private const string _departementsVoisins = "départements voisins";
        private const string _departementsSelectionnes = "Départements selectionnés";
        private const string _unDepartementText = "un département";

        private const string _ligueMajusculePremiereLettre = "Ligue";
        private const string _liguesVoisins = "ligues voisines";
        private const string _liguesSelectionnees = "Ligues selectionnées";
        private const string _uneLigueText = "une ligue";

        private const string _plusDepartementsVoisinsTextConstant = " + voisins";
        private const string _plusLiguesVoisinesTextConstant = " + voisines";

        private const string _departementsText = "Départements";
        private const string _liguesText = "Ligues";

        public TextesDepartements(string pays)
        {
            Pays = pays;
        }

        public string Pays { get; set;  }
        public string DepartementMajusculePremiereLettre { get {
                if (IsDepartement)
                {
                    return _departementMajusculePremiereLettre;
                }
                return _ligueMajusculePremiereLettre;
            } }
        public string DepartementsVoisins
        {
            get
            {
                if (IsDepartement)
                {
                    return _departementsVoisins;
                }
                return _liguesVoisins;
            }
        }
        public string DepartementsSelectionnes
        {
            get
            {
                if (IsDepartement)
                {
                    return _departementsSelectionnes;
                }
                return _liguesSelectionnees;
            }
        }
        public string UnDepartementText
        {
            get
            {
                if (IsDepartement)
                {
                    return _unDepartementText;
                }
                return _uneLigueText;
            }
        }
        public string DepartementsText
        {
            get
            {
                if (IsDepartement)
                {
                    return _departementsText;
                }
                return _liguesText;
            }
        }
        public string PlusVoisinsTextConstant
        {
            get
            {
                if (IsDepartement)
                {
                    return _plusDepartementsVoisinsTextConstant; 
                }
                return _plusLiguesVoisinesTextConstant;
            }
        }
        /// <summary>
        /// Evaluated on each read, so changing Pays switches every label. "France - Pétanque"
        /// lowercases to text containing "france" and gives "Département"; any other name gives
        /// "Ligue".
        /// </summary>
        private bool IsDepartement => Pays.ToLower().Contains("france");
        private bool IsLigue => !IsDepartement;

    }


}
