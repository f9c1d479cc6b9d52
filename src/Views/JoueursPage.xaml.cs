/*
 * Code-behind for a page that lists petanque players for one scope: a club, a "top" ranking, a
 * department, or the department saved in settings. The constructor arguments fix the scope, and
 * `GetKeyClubOrTopOrDepartment` turns that scope into the key of the shared `AllJoueursDictionary`
 * on `MainPage.MainViewModel`. `OnAppearing` reloads the shared `AllJoueurs` when needed, stores a
 * view model built from it under that key, and binds the list to the dictionary entry. `InitTitle`
 * then shows the total points of the visible rows. Typing in the search entry filters the list
 * through `CorrespondRecherche` and refreshes that total, and tapping a row opens the player's
 * page.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using PetanqueCalendriers.ViewModels;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PetanqueCalendriers.Views
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JoueursPage : ContentPage
    {
    
        /// <summary>
        /// The list currently bound to `ListView`, taken from the dictionary entry. While it is
        /// null, search input is ignored.
        /// </summary>
        private JoueursListViewModel _allJoueurs;
        /// <summary>
        /// The chosen scope: a department, a club or a top code. With none set, the department from
        /// settings is used.
        /// </summary>
        private string _departement;
        private ObservableCollection<Models.Joueur> _listOfJoueurs;
        private Club _club;
        private string _top;
        /// <summary>
        /// The last trimmed search text. `FilterJoueursRecherches` reads it on each filter pass.
        /// </summary>
        private string _textSearch;
    
        public JoueursPage()
        {
            InitializeComponent();
            Title = "Chargement en cours...";
            searchButtonImage.Source = ImageSource.FromResource("PetanqueCalendriers.Resource.loupe.png");
            BindingContext = MainPage.MainViewModel;
        }
    
        public JoueursPage(string departement, Club club, string top = null)
        {
            InitializeComponent();
            Title = "Chargement en cours...";
            _departement = departement;
            _club = club;
            _top = top;
            searchButtonImage.Source = ImageSource.FromResource("PetanqueCalendriers.Resource.loupe.png");
            BindingContext = MainPage.MainViewModel;
        }

        /// <summary>
        /// The title is picked by priority: club, then department with no top, then top, then the
        /// settings department. Only club and department titles carry the points total. A top code
        /// the switch does not list keeps "Top France".
        /// </summary>
        private void InitTitle(int sumPoints)
        {
            if (_club != null)
            {
                // La liste sélectionnée est celle d'un club
                Title = _club.ClubNom + ": " + sumPoints + " pts";
                return;
            }

            if (!string.IsNullOrEmpty(_departement) && string.IsNullOrEmpty(_top))
            {
                // On cherche seulement dans un département
                Title = "Joueurs du " + _departement + ": " + sumPoints + " pts";
                return;
            }

            if (!string.IsNullOrEmpty(_top))
            {
                // On cherche dans le TOP France
                Title = "Top France";
                switch (_top)
                {
                    case "2023%2FtopSeniorsHommes":
                        Title = "Top France Seniors Hommes";
                        break;
                    case "2023%2FtopSeniorsFemmes":
                        Title = "Top France Seniors Femmes";
                        break;
                    case "2023%2FtopSeniorsNC":
                        Title = "Top France Seniors Non Classés";
                        break;
                    case "2023%2FtopSeniorsPromotions":
                        Title = "Top France Seniors Promotions";
                        break;
                    case "2023%2FtopVeteransHommes":
                        Title = "Top France Vétérans Hommes";
                        break;
                    case "2023%2FtopVeteransFemmes":
                        Title = "Top France Vétérans Femmes";
                        break;
                }

                return;
            }
            
            // On cherche dans le département par défaut
            if (!string.IsNullOrEmpty(Models.Settings.Instance.MainDepartment))
            {
                Title = "Joueurs du " + Models.Settings.Instance.MainDepartment + ": " + sumPoints + " pts";
            }
            else
            {
                Title = "Réglages incorrects";
            }
        }
    
        /// <summary>
        /// `async void` is the only form an override of this event handler can take. Errors are
        /// therefore caught here and shown in an alert instead of propagating, and `IsBusy` is
        /// reset after either outcome.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            MainPage.MainViewModel.IsBusy = true;
            AnalyticsHelper.SendEventAnalytics("Affichage_JoueursPage");
            var key = GetKeyClubOrTopOrDepartment();
            try
            {
                // A reload happens unless the page shows the settings department itself with no
                // club or top. With the default constructor `_departement` is null, so the page
                // reloads whenever a settings department exists.
                if (_departement != Models.Settings.Instance.MainDepartment ||
                    Models.Settings.Instance.MainDepartment == null || _club != null || _top != null)
                {
                    Title = "Chargement en cours...";
                    
                    try
                    {
                        App.ShowPubs(false);
                    }
                    catch
                    {
                        // ignored
                    }
            
                    AnalyticsHelper.SendEventAnalytics("Chargement_Joueurs");
                    AnalyticsHelper.SendEventAnalytics("Chargement_Joueurs_" + _departement);
                    if (_club != null)
                    {
                        // Club loading fills the shared `AllJoueurs`. The club's `NumClub` is both
                        // the checked key and `key`, since `GetKeyClubOrTopOrDepartment` returns
                        // it whenever `_club` is set.
                        await MainPage.MainViewModel.AllJoueurs.LoadJoueursFromClub(_departement, _club);
                        // Ajout dans le dictionnaire local
                        if (!MainPage.MainViewModel.AllJoueursDictionary.ContainsKey(_club.NumClub))
                        {
                           MainPage.MainViewModel.AllJoueursDictionary.Add(
                               key, 
                               new JoueursListViewModel(MainPage.MainViewModel.AllJoueurs));
                        }
                    }
                    else
                    {
                        await MainPage.MainViewModel.AllJoueurs.LoadJoueurs(key);
                        // An existing entry under the key is left as it is. A reload therefore
                        // does not replace what this page later displays.
                        if (!MainPage.MainViewModel.AllJoueursDictionary.ContainsKey(key))
                        {
                           MainPage.MainViewModel.AllJoueursDictionary.Add(
                               key, 
                               new JoueursListViewModel(MainPage.MainViewModel.AllJoueurs));
                        }
                    }

                    _allJoueurs = MainPage.MainViewModel.AllJoueurs;
                }
    
                // This overwrites the value assigned just above. The page shows the dictionary
                // entry, and `_allJoueurs` becomes null if no entry exists for `key`, for example
                // when no load ran and nothing was stored before.
                MainPage.MainViewModel.AllJoueursDictionary.TryGetValue(key, out _allJoueurs);
                if (_allJoueurs != null)
                {
                    ListView.ItemsSource = _allJoueurs;
                    // The title total covers the shown players, so a search still applied when
                    // coming back from a player keeps its total.
                    var sumpoints = ListView.DataSource.Items.Sum(j => (j as Models.Joueur).PointsAsInt);
                    InitTitle(sumpoints);
                }
            }
            catch (Exception e)
            {
                await DisplayAlert("Alert", "Erreur sur le chargement des joueurs : " 
                + e.Message
                + "stackTrace : " + e.StackTrace
                , "OK");
                Title = "Erreur chargement joueurs";
            }
            MainPage.MainViewModel.IsBusy = false;
        }

        /// <summary>
        /// Uses the same priority as the scope: club number, then top code, then department, then
        /// the settings department. "01" is returned when all of these are empty.
        /// </summary>
        private string GetKeyClubOrTopOrDepartment()
        {
            var result = "01";
            if (_club != null)
            {
                result = _club.NumClub;
            }
            else if (_top != null)
            {
                result = _top;
            }
            else if (!string.IsNullOrEmpty(_departement))
            {
                result = _departement;
            }
            else if (!string.IsNullOrEmpty(Models.Settings.Instance.MainDepartment))
            {
                result = Models.Settings.Instance.MainDepartment;
            }

            return result;
        }
        
        public void SetTitle(string title)
        {
            Title = title;
        }
        
        /// <summary>
        /// Filtering runs only at three or more characters, or when the field is cleared. For
        /// example, "Du" changes nothing, while "Dup" filters the list and recomputes the title
        /// total from the filtered rows.
        /// </summary>
        private void SearchEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (_allJoueurs != null)
                {
                    // Trimming means an entry of only spaces counts as cleared.
                    var searchText = e.NewTextValue.Trim();
                    _textSearch = searchText;
    
                    if (searchText.Length > 2 || searchText.Length == 0)
                    {
                        // On charge que si recherche minimum 3 caractères ou si vidé
                        if (ListView.DataSource != null)
                        {
                            // The delegate reads `_textSearch` rather than capturing `searchText`.
                            // Later refreshes of the filter therefore use the most recent text.
                            ListView.DataSource.Filter = FilterJoueursRecherches;
                            ListView.DataSource.RefreshFilter();
                        }
                        var sumpoints = ListView.DataSource.Items.Sum(j => (j as Models.Joueur).PointsAsInt);
                        InitTitle(sumpoints);
                        ListView.RefreshView();
                    }
                }
            }
            catch
            {
                // After any exception the list is emptied instead of showing partly filtered data.
                ListView.ItemsSource = new System.Collections.Generic.List<string>();
            }
        }

        private bool FilterJoueursRecherches(object joueur)
        {
            return CorrespondRecherche(_textSearch, joueur as Models.Joueur);
        }

        /// <summary>
        /// Matching is case-insensitive through `ToUpper` on both sides. A player matches on club
        /// name, last name, first name, committee or long classification. An empty search matches
        /// every player with at least one of these set, because `Contains("")` is true.
        /// </summary>
        private static bool CorrespondRecherche(string searchText, Models.Joueur ev)
        {
            // Only the search text is changed, not the field values. For example, "Séb" becomes
            // "SEB", which matches "SEBASTIEN" but not "SÉBASTIEN".
            searchText = searchText.Replace("é", "e"); // On transforme toutes les recherches avec un é en e.
    
            if (ev.NomClub != null && ev.NomClub.ToUpper().Contains(searchText.ToUpper()))
            {
                return true;
            }
    
            if (ev.Nom != null && ev.Nom.ToUpper().Contains(searchText.ToUpper()))
            {
                return true;
            }
            if (ev.Prenom != null && ev.Prenom.ToUpper().Contains(searchText.ToUpper()))
            {
                return true;
            }
            
            if (ev.Comite != null && ev.Comite.ToUpper().Contains(searchText.ToUpper()))
            {
                return true;
            }
            
            if (ev.ClassificationLong != null && ev.ClassificationLong.ToUpper().Contains(searchText.ToUpper()))
            {
                return true;
            }
            
            // The sex labels are tested only for searches of three or more characters starting
            // with HOM, MAS, FEM or DAM, so that short fragments do not match every player by sex.
            // `Sexe` must be non-null, but the comparison uses `SexeLabel` and `SexeLabel2`.
            if (ev.Sexe != null && searchText != null 
                                && searchText.Length > 2
                                && (searchText.ToUpper().StartsWith("HOM") 
                                    || searchText.ToUpper().StartsWith("MAS")
                                    || searchText.ToUpper().StartsWith("FEM")
                                    || searchText.ToUpper().StartsWith("DAM")))
            {
                if (ev.SexeLabel.ToUpper().Contains(searchText.ToUpper()) ||
                    ev.SexeLabel2.ToUpper().Contains(searchText.ToUpper()))
                {
                    return true;
                }
            }
            
            // An empty search never reaches this comparison because of the length test. The search
            // handler only passes texts of three or more characters or empty ones.
            if (ev.CategorieAge != null && searchText != null && searchText.Length >= 2 && ev.CategorieAge.ToUpper().Contains(searchText.ToUpper()))
            {
                return true;
            }
            
    
            return false;
        }
        /// <summary>
        /// The push is not awaited. Coming back from `JoueurPage` raises `OnAppearing` again, which
        /// rebinds the list and recomputes the title.
        /// </summary>
        private void ListView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            var joueur = e.ItemData as Models.Joueur;
            Navigation.PushAsync(new JoueurPage(joueur));
        }
    }
}
