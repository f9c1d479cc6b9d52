/*
 * Shows the club directory in a Syncfusion list grouped by department, loading the clubs once
 * through the shared main view model when the page first appears. OnAppearing loads the clubs,
 * applies the grouping, caches the collection in _allClubs and binds it to the list. The search
 * entry then filters that cached collection by name, addresses or department, and tapping a row
 * opens that club's page. _allClubs also marks whether loading is done: while it is null, search
 * does nothing and each appearance tries the load again.
 */
using Syncfusion.XForms.ComboBox;
using System;
using System.Collections.Generic;
using System.Linq;
using PetanqueCalendriers.ViewModels;
using Syncfusion.ListView.XForms;
using Syncfusion.DataSource;
namespace PetanqueCalendriers.Views
{
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class ClubsPage : Xamarin.Forms.ContentPage
    {
        /// <summary>
        /// Stays null until a load succeeds, so after a failed load the next appearance retries it.
        /// </summary>
        ClubListViewModel _allClubs; 
        public ClubsPage()
        {
            InitializeComponent();
            Title = "Chargement en cours...";
            searchButtonImage.Source = Xamarin.Forms.ImageSource.FromResource("PetanqueCalendriers.Resource.loupe.png");
            BindingContext = MainPage.MainViewModel;
        }

        void InitTitle()
        {
            this.Title = "Annuaire des Clubs";
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            AnalyticsHelper.SendEventAnalytics("Affichage_ClubsPage");
            if (_allClubs == null)
            {
                // IsBusy is cleared again after both the success path and the caught-error path.
                MainPage.MainViewModel.IsBusy = true;
                try
                {
                    AnalyticsHelper.SendEventAnalytics("Chargement_ClubsPage");
                    Title = "Chargement en cours...";
                    await MainPage.MainViewModel.AllClubs.LoadClubs(false);
                    GroupListView();
                    // Assigned only after LoadClubs and the grouping succeed, so an exception
                    // leaves it null.
                    _allClubs = MainPage.MainViewModel.AllClubs;
                    ListView.ItemsSource = _allClubs;
                    InitTitle();


                }
                catch(Exception ex)
                {
                   await DisplayAlert("Alert", "Erreur sur le chargement des clubs : " + ex.Message, "OK");
                    Title = "Erreur de chargement des clubs";
                }                
                MainPage.MainViewModel.IsBusy = false;
            }
        }

        void GroupListView()
        {
            // Clearing first keeps a single grouping on Departement even if this runs more than
            // once.
            ListView.DataSource.GroupDescriptors.Clear();
            ListView.DataSource.GroupDescriptors.Add(new GroupDescriptor()
            {
                PropertyName = "Departement",
            });
        }

        public void SetTitle(string title)
        {
            Title = title;
        }

        private void SearchEntry_TextChanged(Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            try
            {
                if(_allClubs != null)
                {
                    // Trimming turns a query of only spaces into an empty string, and since every
                    // string contains the empty string, all clubs then match.
                    var searchText = e.NewTextValue.Trim();
                    var filteredEvents = GetClubsRecherches(searchText);
                    ListView.ItemsSource = filteredEvents;
                }
                      
            }
            catch
            {
               
                // On any exception during filtering, the list shows no rows.
                ListView.ItemsSource = new List<string>();
            }
        }
        private IEnumerable<Club> GetClubsRecherches(string searchText)
        {

            return _allClubs.Where(ev =>

            CorrespondRecherche(searchText, ev)
               );
        }

        /// <summary>
        /// Name matching ignores case and, in a second check, treats è, é and ê as e on both sides,
        /// so the query "frejus" matches the name "Fréjus". Addresses and department ignore case
        /// but keep accents, and a null field counts as no match.
        /// </summary>
        private static bool CorrespondRecherche(string searchText, Club club)
        {
            bool adresseTerrain = false;
            bool adresseClub = false;
            bool departement = false;
            var condition = club.ClubNom.ToUpper().Contains(searchText.ToUpper()) ||
                club.ClubNom.Replace("è", "e").Replace("é", "e").Replace("ê", "e").ToUpper().Contains(searchText.Replace("è", "e").Replace("é", "e").Replace("ê", "e").ToUpper());


            if (club.AdresseClub != null)
            {
                adresseClub = club.AdresseClub.ToUpper().Contains(searchText.ToUpper());
            }
            if (club.AdresseTerrain != null)
            {
                adresseTerrain = club.AdresseTerrain.ToUpper().Contains(searchText.ToUpper());
            }
            if (club.Departement != null)
            {
                departement = club.Departement.ToUpper().Contains(searchText.ToUpper());
            }

             condition = condition || adresseTerrain || adresseClub || departement;

            return condition;
        }

        private void ListView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // The tapped row's data is passed to a new ClubPage pushed onto the navigation stack.
            var club = e.ItemData as Club;
            this.Navigation.PushAsync(new ClubPage(club));
        }
    }
}
