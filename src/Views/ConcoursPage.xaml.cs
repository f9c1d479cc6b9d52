/*
 * Shows the details of one Concours and saves each user edit at once through
 * Settings.Instance.SaveConcours. The constructor binds the page to the given instance and keeps a
 * snapshot copy of it. After every edit, CheckNeedToReload compares the live object with that
 * snapshot and sets the calendar page's NeedToReload flag. Other buttons open a map, the reminder
 * page, results, the forum, an ads page or a browser.
 */
using PetanqueCalendriers.Geslico;
using PetanqueCalendriers.Models;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PetanqueCalendriers.Views
{
    [DesignTimeVisible(false)]
    public partial class ConcoursPage : ContentPage
    {
        /// <summary>
        /// Snapshot used by CheckNeedToReload, so the reload flag reflects the net change since the
        /// page opened: setting Interesse to true and back to false makes IsSame true again and the
        /// flag false.
        /// </summary>
        private Concours _initialConcours;

        public ConcoursPage(Concours concours)
        {
            InitializeComponent();

            // The property and the BindingContext are the same object, so the handlers below
            // change the instance the XAML shows.
            Concours = concours;

            BindingContext = concours;

            badge.Source = ImageSource.FromFile(Concours.IconBadge);
            badge2.Source = ImageSource.FromFile(Concours.IconBadge);

            // This is null when the application's root page is not a MainPage; CheckNeedToReload
            // then does nothing.
            MainPage = Xamarin.Forms.Application.Current.MainPage as MainPage;

            // Built with the Concours(Concours) constructor before any handler has run, so it
            // holds the state as the page opened.
            _initialConcours = new Concours(concours);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            AnalyticsHelper.SendEventAnalytics("Affichage_ConcoursDetailsPage");
        }

        public Concours Concours { get; set; }
        public MainPage MainPage { get; set; }

        public async Task NavigateToConcours(Concours concours)
        {
            var adresse = concours.Adresse;

            // A null or empty address falls back to the club-with-department text, so the map
            // always gets something to search.
            if (string.IsNullOrEmpty(adresse))
                adresse = concours.ClubAvecDepartement;

            // Only the country and a street line are filled in; the maps app resolves the location
            // from these.
            Placemark position = new Placemark();
            position.CountryName = "France";
            position.Thoroughfare = adresse;

            MapLaunchOptions options = new MapLaunchOptions();

            await Map.OpenAsync(position, options);
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            NavigateToConcours(Concours);
        }

        private void PartenairesEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A null text is stored as an empty string, and any other text is trimmed first.
            if (e.NewTextValue != null)
                Concours.Partenaires = e.NewTextValue.Trim();
            else
                Concours.Partenaires = string.Empty;

            // Every edit is persisted immediately, then the reload flag is recomputed against the
            // snapshot.
            PetanqueCalendriers.Models.Settings.Instance.SaveConcours(Concours);
            CheckNeedToReload();
        }

        private void NotesEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same normalization as the partners field, written as one expression.
            Concours.Notes = e.NewTextValue?.Trim() ?? string.Empty;

            PetanqueCalendriers.Models.Settings.Instance.SaveConcours(Concours);
            CheckNeedToReload();
        }

        private void ButtonInteresse_Clicked(object sender, EventArgs e)
        {
            Concours.Interesse = true;
            PetanqueCalendriers.Models.Settings.Instance.SaveConcours(Concours);
            CheckNeedToReload();
        }

        private void ButtonNotInteresse_Clicked(object sender, EventArgs e)
        {
            Concours.Interesse = false;
            PetanqueCalendriers.Models.Settings.Instance.SaveConcours(Concours);
            CheckNeedToReload();
        }

        private void ButtonParticipe_Clicked(object sender, EventArgs e)
        {
            Concours.Participe = true;
            PetanqueCalendriers.Models.Settings.Instance.SaveConcours(Concours);
            CheckNeedToReload();
        }

        private void ButtonNotParticipe_Clicked(object sender, EventArgs e)
        {
            Concours.Participe = false;
            PetanqueCalendriers.Models.Settings.Instance.SaveConcours(Concours);
            CheckNeedToReload();
        }

        private void CheckNeedToReload()
        {
            // The flag is true only while the concours differs from its snapshot.
            if (MainPage != null)
                MainPage.MonCalendrierPage.NeedToReload = !Concours.IsSame(_initialConcours);
        }


        /// <summary>
        /// Both reminder buttons open the same page; the save runs right after the push starts, and
        /// RappelsPage saves again once the reminders are edited.
        /// </summary>
        private void ButtonNotification_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new RappelsPage(Concours));

            PetanqueCalendriers.Models.Settings.Instance.SaveConcours(Concours);
        }

        private void ButtonNotNotification_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new RappelsPage(Concours));

            PetanqueCalendriers.Models.Settings.Instance.SaveConcours(Concours);
        }

        private async void Button_Resultats_Clicked(object sender, EventArgs e)
        {
            // Results are looked up by department, start time and club before the results page is
            // pushed.
            var resultats = await ResultatsConcoursListApi.Get(Concours.Departement, Concours.StartTime, Concours.Club);
            await Navigation.PushAsync(new ResultatsPage(Concours, resultats));
        }

        private async void Button_Badge_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new RemoveAdsXamlPage());
        }

        private async void Button_Sponsor_Clicked(object sender, EventArgs e)
        {
            // Opens an external page in the browser the system prefers.
            await Browser.OpenAsync("https://www.facebook.com/sponsor.boules.example?locale=fr_FR", BrowserLaunchMode.SystemPreferred);
        }

        private async void Button_Forum_Clicked(object sender, EventArgs e)
        {
            // The forum page gets the club with department as its title, the subject and long
            // French date as its subtitle, and the concours key.
            var titre = Concours.ClubAvecDepartement;
            var soustitre = Concours.Subject + " - " + Concours.DateLongFrench;
            await Navigation.PushAsync(new ForumPage(MainPage.MainViewModel, titre, soustitre, Concours.Key));
        }
    }
}
