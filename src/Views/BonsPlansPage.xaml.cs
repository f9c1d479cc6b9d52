/*
 * Shows a page of partner offers; tapping a partner's button sends that partner's link to
 * analytics, then opens the link in the browser.
 */
using System;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PetanqueCalendriers.Partenaires;
using PetanqueCalendriers.Views;

namespace PetanqueCalendriers.Views
{
    [DesignTimeVisible(false)]
    public partial class BonsPlansPage : ContentPage
    {
        private MainPage _mainPage;
        public BonsPlansPage(MainPage mainPage)
        {
            InitializeComponent();

            _mainPage = mainPage;

            // The page binds to the Partenaires collection itself rather than to the list view
            // model.
            BindingContext = new PartenairesListViewModel().Partenaires;
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            // The clicked button's BindingContext must be a PartenaireViewModel to supply the
            // link.
            var vm = (sender as Button).BindingContext as PartenaireViewModel;
            var url = vm.Link;

            AnalyticsHelper.SendEventAnalytics(url);

            await Browser.OpenAsync(url);
        }
    }
}
