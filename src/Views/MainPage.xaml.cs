/*
 * Builds the app's master-detail shell. The constructor creates the view model and one instance of
 * most content pages up front, then opens the calendar page. NavigateFromMenu turns a menu id into
 * a NavigationPage wrapper, making and caching it the first time that id is asked for. It then
 * swaps the wrapper into Detail and hides the master pane. Because wrappers are cached in
 * MenuPages, each menu entry keeps the same page and navigation stack across visits.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PetanqueCalendriers.Models;
using PetanqueCalendriers.ViewModels;

namespace PetanqueCalendriers.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [DesignTimeVisible(false)]
    public partial class MainPage : MasterDetailPage
    {
        /// <summary>
        /// Static, so it can be reached without a MainPage instance. Each MainPage constructor
        /// replaces it with a new MainViewModel.
        /// </summary>
        public static MainViewModel MainViewModel { get; private set; }
        public MonCalendrierPage MonCalendrierPage {  get; set; } 
        public RecherchePage RecherchePage {  get; set; }
        public FavorisPage FavorisPage {  get; set; }
        public ClubsPage ClubsPage { get; set; }
        public ReglementPage ReglementPage {  get; set; }

        public ClassementClubsPage ClassementClubsPage { get; set; }
        public BoutiquePage BoutiquePage { get; set; }

        public CalculettePage CalculettePage { get; set; }
        public BonsPlansPage BonsPlansPage { get; set; }
        public JoueursPage JoueursPage { get; set; }
        /// <summary>
        /// The six Top pages are JoueursPage instances that differ only by the third constructor
        /// argument. Their private setters mean only this class assigns them.
        /// </summary>
        public JoueursPage TopJoueursSH { get; private set; }
        public JoueursPage TopJoueursSF { get; private set; }
        public JoueursPage TopJoueursNC { get; private set; }
        public JoueursPage TopJoueursPromo { get; private set; }
        public JoueursPage TopJoueursVH { get; private set; }
        public JoueursPage TopJoueursVF { get; private set; }
        public MonCalendrierPage CalendrierDesNationaux { get; set; }
        public MenuPage MenuPage { get; set; }

         /// <summary>
         /// Maps a MenuItemType id to its NavigationPage wrapper. Entries are only added here,
         /// never removed, so a second visit to an id reuses the first wrapper.
         /// </summary>
         Dictionary<int, NavigationPage> MenuPages = new Dictionary<int, NavigationPage>();

        public MainPage()
        {
            // Any exception while building pages is caught and shown in an alert. Pages assigned
            // after the failing line stay null.
            try
            {
                InitializeComponent();
                AnalyticsHelper.SendEventAnalytics("LancementApplication");

				MainViewModel = new MainViewModel();
				#region menu + page recherche
				MasterBehavior = MasterBehavior.SplitOnPortrait;
                MonCalendrierPage = new MonCalendrierPage("normal");
                RecherchePage = new RecherchePage();
                FavorisPage = new FavorisPage();
                ClubsPage = new ClubsPage();
                ReglementPage = new ReglementPage();
                ClassementClubsPage = new ClassementClubsPage();
                // BonsPlansPage is the only page here that receives this MainPage.
                BonsPlansPage = new BonsPlansPage(this);
                JoueursPage = new JoueursPage();
                TopJoueursSH = new JoueursPage(null, null, "2023%2FtopSeniorsHommes");
                TopJoueursSF = new JoueursPage(null, null, "2023%2FtopSeniorsFemmes");
                TopJoueursNC = new JoueursPage(null, null, "2023%2FtopSeniorsNC");
                TopJoueursPromo = new JoueursPage(null, null, "2023%2FtopSeniorsPromotions");
                TopJoueursVH = new JoueursPage(null, null, "2023%2FtopVeteransHommes");
                TopJoueursVF = new JoueursPage(null, null, "2023%2FtopVeteransFemmes");
                BoutiquePage = new BoutiquePage();
                CalculettePage = new CalculettePage();
                // The nationals calendar is created only when the Pays setting equals this exact
                // string. Otherwise CalendrierDesNationaux stays null.
                if (Settings.Instance.Pays == "France - Pétanque")
                {
                    CalendrierDesNationaux = new MonCalendrierPage("nationaux");
                }
                // The cast uses as, so MenuPage is null when Master is not a MenuPage.
                MenuPage = Master as MenuPage;
                #endregion menu + page recherche

                // A constructor cannot await. Detail is still assigned before the first await
                // inside NavigateFromMenu, so the calendar page is in place when the constructor
                // returns.
                NavigateFromMenu((int)MenuItemType.MonCalendrier);
            }
            catch (System.Exception ex)
            {
                DisplayAlert("Alert", "Erreur sur MainPage() " + ex.Message, "OK");
            }
        }

        public async Task NavigateFromMenu(int id)
        {
            
            // The wrapper is built lazily, on the first request for an id. An id with no case in
            // the switch adds no entry, so the lookup below throws KeyNotFoundException for it.
            if (!MenuPages.ContainsKey(id))
            {
                switch (id)
                {
                    case (int)MenuItemType.MonCalendrier:
                        MenuPages.Add(id, new NavigationPage(MonCalendrierPage));
                        break;
                    case (int)MenuItemType.Nationaux:
                        MenuPages.Add(id, new NavigationPage(CalendrierDesNationaux));
                        break;
                    case (int)MenuItemType.Recherche:
                        MenuPages.Add(id, new NavigationPage(RecherchePage));
                        break;
                    case (int)MenuItemType.Favoris:
                        MenuPages.Add(id, new NavigationPage(FavorisPage));
                        break;
                    case (int)MenuItemType.Clubs:
                        MenuPages.Add(id, new NavigationPage(ClubsPage));
                        break;
                    case (int)MenuItemType.BonsPlans:
                        MenuPages.Add(id, new NavigationPage(BonsPlansPage));
                        break;
                    case (int)MenuItemType.Parametres:
                        // SettingsPage receives this MainPage, and InitSettingsPage runs before
                        // the page is wrapped. Because the wrapper is cached, this happens only on
                        // the first visit.
                        var settingsPage = new SettingsPage(this);
                        settingsPage.InitSettingsPage();
                        MenuPages.Add(id, new NavigationPage(settingsPage));
                        break;
                    case (int)MenuItemType.About:
                        // AboutPage, RemoveAdsXamlPage and ContactsXamlPage are not built in the
                        // constructor; each is created here on its first visit.
                        MenuPages.Add(id, new NavigationPage(new AboutPage()));
                        break;
                    case (int)MenuItemType.ClassementClubs:
                        MenuPages.Add(id, new NavigationPage(ClassementClubsPage));
                        break;
                    case (int)MenuItemType.Joueurs:
                        MenuPages.Add(id, new NavigationPage(JoueursPage));
                        break;
                    case (int)MenuItemType.Reglement:
                        MenuPages.Add(id, new NavigationPage(ReglementPage));
                        break;
                    case (int)MenuItemType.SupprimerPubs:
                        var removeAdsXamlPage = new RemoveAdsXamlPage();
                        MenuPages.Add(id, new NavigationPage(removeAdsXamlPage));
                        break;
                    case (int)MenuItemType.Contacts:
                        var contactsXaml = new ContactsXamlPage();
                        MenuPages.Add(id, new NavigationPage(contactsXaml));
                        break;
                    case (int)MenuItemType.TopSH:
                        MenuPages.Add(id, new NavigationPage(TopJoueursSH));
                        break;
                    case (int)MenuItemType.TopSF:
                        MenuPages.Add(id, new NavigationPage(TopJoueursSF));
                        break;
                    case (int)MenuItemType.TopVH:
                        MenuPages.Add(id, new NavigationPage(TopJoueursVH));
                        break;
                    case (int)MenuItemType.TopVF:
                        MenuPages.Add(id, new NavigationPage(TopJoueursVF));
                        break;
                    case (int)MenuItemType.TopPromo:
                        MenuPages.Add(id, new NavigationPage(TopJoueursPromo));
                        break;
                    case (int)MenuItemType.TopNC:
                        MenuPages.Add(id, new NavigationPage(TopJoueursNC));
                        break;
                    case (int)MenuItemType.Boutique:
                        MenuPages.Add(id, new NavigationPage(BoutiquePage));
                        break;
                    case (int)MenuItemType.Calculette:
                        MenuPages.Add(id, new NavigationPage(CalculettePage));
                        break;
                }
            }
            var newPage = MenuPages[id];

            // Selecting the page already shown leaves Detail untouched and skips hiding the master
            // pane.
            if (newPage != null && Detail != newPage)
            {
                Detail = newPage;

                // On Android, the master pane is hidden only after a 100 ms pause that follows the
                // Detail swap. Other platforms hide it straight away.
                if (Device.RuntimePlatform == Device.Android)
                    await Task.Delay(100);

                // Setting IsPresented to false closes the menu pane, leaving the new Detail page
                // in view.
                IsPresented = false;
            }
        }
    }
}
