/*
 * Shows the national club ranking: on the first appearance it loads its own club list, binds it to
 * the Syncfusion list view and sets the title, and later appearances reuse that list. The search
 * box filters the cached list by club name or département, and tapping a row opens that club's
 * page. _allClubs is both the cache and the guard that blocks reloading and searching until a load
 * has succeeded.
 */
using PetanqueCalendriers.ViewModels;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace PetanqueCalendriers.Views
{
    [DesignTimeVisible(false)]
    public partial class ClassementClubsPage : ContentPage
    {
        /// <summary>
        /// Null until a load succeeds, so a failed load is retried on the next appearance and
        /// searching does nothing meanwhile.
        /// </summary>
        ClubListViewModel _allClubs;

        public ClassementClubsPage()
        {
            InitializeComponent();

            Title = "Chargement en cours...";
            searchButtonImage.Source = ImageSource.FromResource("PetanqueCalendriers.Resource.loupe.png");

            BindingContext = MainPage.MainViewModel;
        }

        void InitTitle()
        {
            Title = "Class. National Clubs 2023";
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (_allClubs == null)
            {
                AnalyticsHelper.SendEventAnalytics("Affichage_ClassementClubsPage");

                // Cleared after the try/catch, so the busy flag is reset whether the load succeeds
                // or its exception is caught.
                MainPage.MainViewModel.IsBusy = true;

                try
                {
                    Title = "Chargement en cours...";

                    // A list of its own: the directory reorders the shared AllClubs by département.
                    var clubs = new ClubListViewModel();
                    await clubs.LoadClubs(true);
                    // Assigned only after the await completes, so an exception during loading
                    // leaves the cache null.
                    _allClubs = clubs;

                    ListView.ItemsSource = _allClubs;

                    InitTitle();
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Alert", $"Erreur sur le chargement des clubs : {ex.Message}", "OK");
                    Title = "Erreur de chargement des clubs";
                }

                MainPage.MainViewModel.IsBusy = false;
            }
        }

        private void GroupListView()
        {
            ListView.DataSource.GroupDescriptors.Clear();
            GroupDescriptor groupDescriptor = new GroupDescriptor() { PropertyName = "Departement" };
            ListView.DataSource.GroupDescriptors.Add(groupDescriptor);
        }

        public void SetTitle(string title)
        {
            Title = title;
        }

        private void SearchEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (_allClubs != null)
                {
                    // An empty or all-space search trims to "", which every name contains, so the
                    // full list comes back.
                    string searchText = e.NewTextValue.Trim();
                    var evenementsTrouves = GetClubsRecherches(searchText);
                    ListView.ItemsSource = evenementsTrouves;
                }
            }
            catch
            {
                // On an exception the list is emptied rather than left showing stale results.
                ListView.ItemsSource = new List<string>() { };
            }
        }

        private IEnumerable<Club> GetClubsRecherches(string searchText)
        {
            return _allClubs.Where(ev => CorrespondRecherche(searchText, ev));
        }

        private static bool CorrespondRecherche(string searchText, Club ev)
        {
            bool correspond = false;
            bool correspondCalendrier = false;
            bool correspondDepartement = false;

            // Lowercase è, é and ê are folded to e on both sides before upper-casing, so "geant"
            // matches "Géant" ("GEANT"), while the plain upper-case test handles unaccented text.
            var nom = ev.ClubNom.ToUpper().Contains(searchText.ToUpper())
                            || ev.ClubNom.Replace("è", "e").Replace("é", "e").Replace("ê", "e").ToUpper().Contains(searchText.Replace("è", "e").Replace("é", "e").Replace("ê", "e").ToUpper());

            if (ev.Departement != null)
                correspondDepartement = ev.Departement.ToUpper().Contains(searchText.ToUpper());

            return nom || correspondCalendrier || correspond || correspondDepartement;
        }

        private void ListView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // The tapped row's data is cast to Club and handed to a new ClubPage pushed onto the
            // navigation stack.
            var club = e.ItemData as Club;
            Navigation.PushAsync(new ClubPage(club));
        }
    }
}
