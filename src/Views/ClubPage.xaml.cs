/*
 * Shows the details page for the given club, logs an analytics event each time the page appears,
 * and offers buttons to open a map, dial a number or list players. When both addresses or both
 * phone numbers exist, a two-button alert picks one; otherwise the one available value is used.
 */
using Xamarin.Forms;
using System;
using System.ComponentModel;
using PetanqueCalendriers.Views;
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace PetanqueCalendriers.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [DesignTimeVisible(false)]

    public partial class ClubPage : ContentPage
    {
        public ClubPage(Club club)
        {
            InitializeComponent();

            Club = club;

            BindingContext = club;
            // Cast with as, so MainPage is null when the application's root page is not a
            // MainPage.
            MainPage = Application.Current.MainPage as MainPage;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, including returning from JoueursPage, so it counts views
            // rather than page creations.
            AnalyticsHelper.SendEventAnalytics("Affichage_ClubDetailsPage");
        }

        public Club Club { get; set; }
        public MainPage MainPage { get; set; }

        private async void Button_Clicked_Itineraire(object sender, EventArgs e)
        {
            // When neither address flag is set, no branch runs and the tap does nothing.
            if (Club.HasAdresseClub && Club.HasAdresseTerrain)
            {
                var navigate = await DisplayAlert("Itinéraire", "Voulez-vous aller au club ou au terrain ?", "Club", "Terrain");
                // DisplayAlert returns true for the accept button "Club" and false for "Terrain".
                if (navigate)
                {
                    await NavigateToClub();
                }
                else
                {
                    await NavigateToTerrain();
                }
            }
            else if (Club.HasAdresseClub)
            {
                await NavigateToClub();
            }
            else if (Club.HasAdresseTerrain)
            {
                await NavigateToTerrain();
            }
        }

        private async Task NavigateToClub()
        {
            // Only country and street line are set; the map app resolves the rest from the
            // free-text address.
            var location = new Placemark
            {
                CountryName = "France",
                Thoroughfare = Club.AdresseClub
            };
            var options = new MapLaunchOptions();

            await Map.OpenAsync(location, options);
        }


        private async Task NavigateToTerrain()
        {
            var location = new Placemark
            {
                CountryName = "France",
                Thoroughfare = Club.AdresseTerrain
            };
            var options = new MapLaunchOptions();

            await Map.OpenAsync(location, options);
        }

        private async void Button_Clicked_Telephone(object sender, EventArgs e)
        {
            try
            {
                String num = null;

                if (Club.HasTelephoneClubEtPresident)
                {
                    var appeler = await DisplayAlert("Appel", "Voulez-vous appeler le club ou le président ?", "Club", "Président");
                    if (appeler)
                    {
                        num = Club.Telephone;
                    }
                    else
                    {
                        num = Club.TelPresident;
                    }
                }
                else if(Club.HasTelephoneClub)
                {
                    num = Club.Telephone;
                }
                else
                {
                    // Reached when neither telephone flag holds; TelPresident may be null here,
                    // and the null check below then skips dialing.
                    num = Club.TelPresident;
                }

                if (num != null)
                {
                    // Any exception from dialing is caught below and ignored, so the user sees no
                    // message.
                    PhoneDialer.Open(num);
                }
            }
            catch (ArgumentNullException anEx)
            {
                // Number was null or white space
            }
            catch (FeatureNotSupportedException ex)
            {
                // Phone Dialer is not supported on this device.
            }
            catch (Exception ex)
            {
                // Other error has occurred.
            }
        }

        async void ButtonJoueurs_Clicked(System.Object sender, System.EventArgs e)
        {
            // Passes the club's department together with the club to the players page, pushed onto
            // this page's navigation stack.
            await Navigation.PushAsync(new JoueursPage(Club.Departement,Club));
        }
    }
}
