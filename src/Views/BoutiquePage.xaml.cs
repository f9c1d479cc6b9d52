/*
 * A shop page that starts with a loading title, records an analytics event each time it appears,
 * and then shows its shop title. It raises the busy flag on the shared MainPage.MainViewModel for
 * the duration of that work, and a menu handler opens the shop in the system browser.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Syncfusion.DataSource;
using System.Net.Http;
using PetanqueCalendriers.Models;
using System.Net.Http.Headers;
using Newtonsoft.Json;

namespace PetanqueCalendriers.Views
{
    [DesignTimeVisible(false)]
    public partial class BoutiquePage : ContentPage
    {
        public BoutiquePage()
        {
            InitializeComponent();
            Title = "Chargement en cours...";
        }

        private void InitTitle()
        {
            Title = "Boutique Pétanque Calendriers";
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The busy flag is cleared after the try/catch, so an analytics failure still resets
            // it.
            MainPage.MainViewModel.IsBusy = true;

            try
            {
                AnalyticsHelper.SendEventAnalytics("Affichage_Boutique");
                Title = "Chargement en cours...";

                InitTitle();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", "Erreur sur le chargement de la boutique : " + ex.Message, "OK");
                // Runs once the alert is dismissed; InitTitle was skipped, so the error title
                // stays.
                this.Title = "Erreur de chargement";
            }
            MainPage.MainViewModel.IsBusy = false;
        }

        /// <summary>
        /// Any title set here is replaced by InitTitle the next time the page appears.
        /// </summary>
        public void SetTitle(string title)
        {
            Title = title;
        }

        async void OnBoutiqueMenuClicked(object sender, EventArgs e)
        {
            await Browser.OpenAsync("https://www.calendar-shop.example/boutique");
        }
    }
}
