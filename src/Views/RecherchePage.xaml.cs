/*
 * Loads calendar events each time the page appears and lists those starting after one day ago,
 * sorted by start time and grouped by end time, then filters that list as the search text changes.
 * OnAppearing fills _allEvents through CalendarEventLoader and passes SetTitle so the loader can
 * update the title while it works. The search handler filters that cached collection with
 * CorrespondRecherche and does nothing until it is loaded. Tapping an item opens ConcoursPage for
 * the Concours behind the event.
 */
using CustomListAgendaView;
using PetanqueCalendriers.ConcoursLoader;
using PetanqueCalendriers.Models;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using Syncfusion.SfCalendar.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PetanqueCalendriers.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecherchePage : ContentPage
    {
        /// <summary>
        /// Department settings read in OnAppearing; InitTitle chooses the title form from its
        /// length.
        /// </summary>
        string _departementsAvecLimitrophes = null;
        string _pays = null;
        /// <summary>
        /// Cached result of the last load, null until a load returns a collection; searches filter
        /// this rather than reloading.
        /// </summary>
        CalendarEventCollection _allEvents;
        public RecherchePage()
        {
            InitializeComponent();
            Title = "Chargement en cours...";
            searchButtonImage.Source = ImageSource.FromResource("PetanqueCalendriers.Resource.loupe.png");
            // The shared view model's IsBusy flag is set and cleared by OnAppearing.
            BindingContext = MainPage.MainViewModel;
        }

        private void InitTitle()
        {
            if (!String.IsNullOrEmpty(_departementsAvecLimitrophes))
            {
                // Long lists are shortened: a 20-character list shows the main department plus the
                // neighbours text, while a 10-character list is shown as is.
                if (_departementsAvecLimitrophes.Length > 14)
                {
                    Title = Settings.Instance.TextesDepartements.DepartementMajusculePremiereLettre + " " + Settings.Instance.MainDepartment + Settings.Instance.TextesDepartements.PlusVoisinsTextConstant;
                }
                else
                {
                    Title = Settings.Instance.TextesDepartements.DepartementsText + " " + _departementsAvecLimitrophes;
                }
            }
            else
            {
                Title = "Réglages incorrects";
            }
        }


        /// <summary>
        /// The catch does not rethrow, so IsBusy is reset after both a successful and a failed
        /// load.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            MainPage.MainViewModel.IsBusy = true;

            try
            {
                AnalyticsHelper.SendEventAnalytics("Affichage_RecherchePage");
                Title = "Chargement en cours...";

                _departementsAvecLimitrophes = Settings.Instance.DepartmentsListAsOneString;
                _pays = Settings.Instance.Pays;

                _allEvents = await CalendarEventLoader.GetCalendarEventCollection(SetTitle, false);
                // Grouping is set before the items so the new source is shown grouped.
                GroupListView();

                if (_allEvents != null)
                {
                    // The cutoff is now minus 24 hours, so an event that started 10 hours ago
                    // still appears.
                    ListView.ItemsSource = _allEvents
                        .Where(e => e.StartTime > DateTime.Now.AddDays(-1))
                        .OrderBy(e => e.StartTime);

                    InitTitle();
                }
                else
                {
                    Title = "Erreur chargement calendrier";
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", "Erreur sur le chargement du calendrier : " + ex.Message, "OK");
                Title = "Erreur chargement calendrier";
            }
            MainPage.MainViewModel.IsBusy = false;

        }

        /// <summary>
        /// Clearing first keeps descriptors from piling up when the page appears again; the nested
        /// path groups on EndTime of each item's BindingContext.
        /// </summary>
        private void GroupListView()
        {
            ListView.DataSource.GroupDescriptors.Clear();

            ListView.DataSource.GroupDescriptors.Add(new GroupDescriptor()
            {
                PropertyName = "BindingContext.EndTime"
            });
        }

        public void SetTitle(string title)
        {
            Title = title;
        }


        private void ListView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // Items that are not CalendarInlineEvent, such as the strings set after a search
            // error, are ignored.
            if (e.ItemData is CalendarInlineEvent ev)
            {
                Concours concours = ev.BindingContext as Concours;
                Navigation.PushAsync(new ConcoursPage(concours));
            }
        }

        private void SearchEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (_allEvents != null)
                {
                    // Trimmed empty text matches every event, because Contains of an empty string
                    // is true, so clearing the box restores the full list.
                    string searchText = e.NewTextValue.Trim();
                    var searchCollection = GetConcoursRecherches(searchText);

                    ListView.ItemsSource = searchCollection.Where(ev => ev.StartTime > DateTime.Now.AddDays(-1))
                                                                    .OrderBy(ev => ev.StartTime);
                }
            }
            catch
            {
                // Any failure empties the list rather than leaving stale results.
                ListView.ItemsSource = new List<String>();
            }


        }

        IEnumerable<CalendarInlineEvent> GetConcoursRecherches(string searchText)
        {
            // Deferred LINQ query; matching runs when the list enumerates it.
            return _allEvents.Where(ev => CorrespondRecherche(searchText, ev));
        }


        static bool CorrespondRecherche(String searchText, CalendarInlineEvent ev)
        {
            bool contacts = false;
            bool details = false;
            bool adresse = false;
            bool club = false;
            bool departement = false;

            var concours = ev.BindingContext as Concours;
            // The subject is compared twice, once case-insensitively and once with è, é and ê
            // folded to e on both sides, so "fete" finds "Fête"; the other fields get no accent
            // folding.
            bool estConcours = (ev.Subject.ToUpper().Contains(searchText.ToUpper()) || ev.Subject.Replace("è", "e").Replace("é", "e").Replace("ê", "e").ToUpper().Contains(searchText.Replace("è", "e").Replace("é", "e").Replace("ê", "e").ToUpper()));

            // A null field counts as no match instead of failing.
            if (concours.Détails != null)
            {
                details = concours.Détails.ToUpper().Contains(searchText.ToUpper());
            }
            if (concours.Contacts != null)
            {
                contacts = concours.Contacts.ToUpper().Contains(searchText.ToUpper());
            }
            if (concours.Adresse != null)
            {
                adresse = concours.Adresse.ToUpper().Contains(searchText.ToUpper());
            }
            if (concours.Club != null)
            {
                club = concours.Club.ToUpper().Contains(searchText.ToUpper());
            }
            if (concours.Departement != null)
            {
                departement = concours.Departement.ToUpper().Contains(searchText.ToUpper());
            }

            return estConcours || details || contacts || adresse || club || departement;
        }

    }
}
