/*
 * Shows the user's favourite concours as a list of calendar events, keeping only those that
 * started less than a day ago or later, sorted by start time. Each time the page appears,
 * OnAppearing rebuilds _allEvents from the saved favourites. The search box filters that same
 * collection, so typing before the first load does nothing. Tapping an item reads its Concours
 * from the event's BindingContext and opens a detail page for it.
 */
using PetanqueCalendriers.ConcoursLoader;
using PetanqueCalendriers.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Essentials;

namespace PetanqueCalendriers.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [DesignTimeVisible(false)]
    public partial class FavorisPage : ContentPage
    {
        private string _departementsAvecLimitrophes;
        private string _pays;

        /// <summary>
        /// Holds every event built from the favourites; search filters this full set on each
        /// keystroke, not the list currently shown.
        /// </summary>
        private CalendarEventCollection _allEvents;

        #region Page appearing

        void InitTitle()
        {
            Title = "Concours Favoris";
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // IsBusy is cleared after the try/catch, so it is reset both after a successful load
            // and after the error alert.
            MainPage.MainViewModel.IsBusy = true;
            try
            {
                AnalyticsHelper.SendEventAnalytics("Affichage_FavorisPage");
                Title = "Chargement en cours...";
                _departementsAvecLimitrophes = Settings.Instance.DepartmentsListAsOneString;
                _pays = Settings.Instance.Pays;
                _allEvents = CalendarEventLoader.GetCalendarEventCollectionFromConcours(Settings.Instance.GetMesConcoursAsList());

                // The cutoff is now minus one day, so an event that started up to 24 hours ago
                // still shows; at 10:00, one that started yesterday at 11:00 is kept.
                ListView.ItemsSource = _allEvents.Where(e => e.StartTime > DateTime.Now.AddDays(-1)).OrderBy(e => e.StartTime);
                InitTitle();
            }
            catch (Exception e)
            {
                await DisplayAlert("Alert", "Erreur sur le chargement du calendrier : " + e.Message, "OK");
                Title = "Erreur de chargement du calendrier";
            }
            MainPage.MainViewModel.IsBusy = false;
        }
        #endregion

        public void SetTitle(string title)
        {
            Title = title;
        }

        public FavorisPage()
        {
            InitializeComponent();
            Title = "Chargement en cours...";
            searchButtonImage.Source = ImageSource.FromResource("PetanqueCalendriers.Resource.loupe.png");
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Relies on the tapped item being a CalendarInlineEvent with a Concours in its
            // BindingContext, as the items this page puts in ItemsSource are expected to be.
            Concours c = (e.Item as CalendarInlineEvent).BindingContext as Concours;
            Navigation.PushAsync(new ConcoursPage(c));
        }

        private void SearchEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // _allEvents is null until OnAppearing has loaded it, so text typed earlier leaves
                // the list unchanged.
                if (_allEvents != null)
                {
                    string searchText = e.NewTextValue.Trim();
                    IEnumerable<CalendarInlineEvent> searchResults = GetConcoursRecherches(searchText);
                    // Uses the same one-day cutoff and ordering as OnAppearing; an empty search
                    // matches every event because Contains("") is true.
                    ListView.ItemsSource = searchResults.Where(ev => ev.StartTime > DateTime.Now.AddDays(-1)).OrderBy(ev => ev.StartTime);
                }
            }
            catch
            {
                // Any exception while filtering empties the list rather than propagating.
                ListView.ItemsSource = new List<string>();
            }
        }

        private IEnumerable<CalendarInlineEvent> GetConcoursRecherches(string searchText)
        {
            return _allEvents.Where(ev => CorrespondRecherche(searchText, ev));
        }

        private static bool CorrespondRecherche(string searchText, CalendarInlineEvent ev)
        {
            bool recherchContact = false;
            bool recherchDetail = false;
            bool recherchAdresse = false;
            var concours = ev.BindingContext as Concours;
            // The title matches either directly or after è, é and ê are folded to e on both sides,
            // so "fete" finds "Fête" as FETE.
            var recherchTitre = ev.Subject.ToUpper().Contains(searchText.ToUpper())
                                || ev.Subject.Replace("è", "e").Replace("é", "e").Replace("ê", "e").ToUpper().Contains(searchText.Replace("è", "e").Replace("é", "e").Replace("ê", "e").ToUpper());
            // The other fields are optional and compared case-insensitively but without accent
            // folding; a null field counts as no match.
            if (concours.Détails != null)
            {
                recherchDetail = concours.Détails.ToUpper().Contains(searchText.ToUpper());
            }
            if (concours.Contacts != null)
            {
                recherchContact = concours.Contacts.ToUpper().Contains(searchText.ToUpper());
            }
            if (concours.Adresse != null)
            {
                recherchAdresse = concours.Adresse.ToUpper().Contains(searchText.ToUpper());
            }

            return recherchTitre || recherchDetail || recherchContact || recherchAdresse;
        }
    }
}
