/*
 * Builds a point-calculator view model and binds the page to it, records an analytics event each
 * time the page appears, and shows the calculated points in an alert when the button is clicked.
 */
using PetanqueCalendriers.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PetanqueCalendriers.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalculettePage : ContentPage
    {
        readonly PointCalculatorViewModel _pointCalculatorViewModel;
        public CalculettePage()
        {
            InitializeComponent();
            // The field keeps this instance so the click handler reads the values the bindings
            // filled in.
            _pointCalculatorViewModel = new PointCalculatorViewModel();
            BindingContext = _pointCalculatorViewModel;
            // The `as` cast leaves MainPage null when the current main page is not a MainPage.
            MainPage = Application.Current.MainPage as MainPage;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            AnalyticsHelper.SendEventAnalytics("CalculettePage");
        }
        public Club Club { get; set; }
        public MainPage MainPage { get; set; }

        private async void ButtonCalcul_Clicked(object sender, EventArgs e)
        {
            await DisplayAlert("Points", _pointCalculatorViewModel.CalculerPoints(), "OK");
        }
    }
}
