/*
 * Application entry point: it registers the Syncfusion license and dependency services, restores
 * the persisted ad flag and badge from Application.Properties, and builds the main page. The
 * static ShowPub and Badge properties write changes back to Properties, and Badge only ever moves
 * up the medal ranking. ShowPubs shows an interstitial ad through IAdmobInterstitial, throttled by
 * the time of the last successful display.
 */
using PetanqueCalendriers.Models;
using PetanqueCalendriers.Services;
using PetanqueCalendriers.Views;
using System;
using Syncfusion.Licensing;
using Xamarin.Forms;

namespace PetanqueCalendriers
{
    public partial class App : Application
    {
        static bool _isIos;
        static bool _isAndroid;
        static bool _showPub;
        static string _badge;
        /// <summary>
        /// The default DateTime has Year 1, which ShowPubs reads as "no ad shown yet".
        /// </summary>
        static DateTime _lastShowPub = new DateTime();

        public App()
        {
            SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
            InitializeComponent();

            // A missing key or a stored value of the wrong type throws, so the first launch falls
            // back to showing ads.
            try
            {
                _showPub = (bool)Application.Current.Properties["showPub"];
            }
            catch
            {
                _showPub = true;
            }

            try
            {
                _badge = (string)Application.Current.Properties["badge"];
            }
            catch
            {
                // An empty badge ranks 0, so any known medal can replace it.
                _badge = "";
            }

            DependencyService.Register<MockDataStore>();
            DependencyService.Register<IAdmobInterstitial>();

            // The call is not awaited, so the constructor goes on once the method reaches its
            // first await.
            InitMainPageAsync();
            _isIos = Device.RuntimePlatform == Device.iOS;
            _isAndroid = Device.RuntimePlatform == Device.Android;
        }

        public static bool IsIOS
        {
            get
            {
                return _isIos;
            }
        }

        public static bool ShowPub
        {
            get
            {
                return _showPub;
            }

            set
            {
                if (_showPub != value)
                {
                    _showPub = value;
                    Application.Current.Properties["showPub"] = _showPub;
                }
            }
        }
        public static string Badge
        {
            get
            {
                return _badge;
            }

            set
            {
                // Only a higher rank is accepted; for example, with "argent" (2) stored, "bronze"
                // (1) is ignored and "or" (3) is saved. Unknown strings rank 0 and are never
                // stored.
                if (_badge != value && GetValueFromBadge(value) > GetValueFromBadge(_badge))
                {
                    _badge = value;
                    Application.Current.Properties["badge"] = _badge;
                }
            }
        }

        private static int GetValueFromBadge(string medal)
        {
            switch (medal)
            {
                case "bronze":
                    return 1;

                case "argent":
                    return 2;

                case "or":
                    return 3;

                case "honneur":
                    return 4;

                default:
                    return 0;
            }
        }
        /// <summary>
        /// Yields an empty string while no known badge is held.
        /// </summary>
        public static string IconBadge
        {
            get
            {
                return GetIconFromBadge(Badge);
            }
        }

        private static string GetIconFromBadge(string medal)
        {
            switch (medal)
            {
                case "bronze":
                    return "badgeBronze.png";

                case "argent":
                    return "badgeArgent.png";

                case "or":
                    return "badgeGold.png";

                case "honneur":
                    return "medalHonor.png";

                default:
                    return "";
            }
        }

        /// <summary>
        /// Countries load before departments. An empty (non-null) selection sends the user to the
        /// settings page.
        /// </summary>
        public async void InitMainPageAsync()
        {
            try
            {
                MainPage = new MainPage();
                var main = MainPage as MainPage;
                try
                {
                    await Settings.Instance.LoadAutorizedCountries();
                    await Settings.Instance.LoadAutorizedDepartments();
                    var list = Settings.Instance.SelectedDepartmentsList;
                    if (list != null && list.Count == 0)
                    {
                        await main.MenuPage.NavigateTo(MenuItemType.Parametres);
                    }
                }
                catch (Exception ex)
                {
                    // Load errors are reported to the user. The outer catch swallows anything
                    // else, including a failure of the alert itself.
                    await MainPage.DisplayAlert("Erreur de chargement", "Erreur au lancement : " + ex.Message, "OK");
                }
            }
            catch(Exception)
            {
            }
        }
        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
            // Only iOS shows an ad on resume, using the default 500-second spacing.
            if (IsIOS)
            {
                ShowPubs(false, 500);
            }
        }

        public static void ShowPubs(bool force = false, int secondsBetween=500)
        {
            bool ok = true;

            // Ads are skipped when disabled, when Settings is not yet created, or when no main
            // department is chosen.
            if (ShowPub && Settings.Instance != null && !string.IsNullOrEmpty(Settings.Instance.MainDepartment))
            {


                if (_lastShowPub.Year != 1)
                {
                    // The interval check comes before force is read, so a forced call still waits.
                    // For example, with the last ad at 10:00:00, a call at 10:05:00 is 300 s < 500
                    // s and returns.
                    if ((DateTime.Now - _lastShowPub).TotalSeconds < secondsBetween)
                    {
                        return;
                    }
                }

                var prov = DependencyService.Get<IAdmobInterstitial>();
                if (!IsIOS)
                {
                    if (ok || force)
                    {
                        try
                        {
                            prov.Show("YOUR-ANDROID-AD-UNIT-ID");

                            // The timestamp is updated only after Show returns, so a call that
                            // throws leaves the throttle unchanged.
                            _lastShowPub = DateTime.Now;
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
                else
                {
                    try
                    {
                        prov.Show("YOUR-IOS-AD-UNIT-ID");

                        _lastShowPub = DateTime.Now;
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }
    }
}
