/*
 * Builds the side menu's list of destinations and links selection to page navigation. The
 * constructor fills the list, adds a nationals entry when the country setting matches, binds the
 * list to ListViewMenu, preselects the first entry, and forwards each selection to the main page
 * by numeric id. NavigateTo works in reverse by changing the selection, which triggers that same
 * handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using PetanqueCalendriers.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace PetanqueCalendriers.Views
{
    [DesignTimeVisible(false)]
    public partial class MenuPage : ContentPage
    {
        List<HomeMenuItem> _menuItems;
        /// <summary>
        /// Read from the application on every access rather than stored, and the as-cast gives null
        /// when the main page is of another type.
        /// </summary>
        static MainPage _rootPage => Application.Current.MainPage as MainPage;
        public MenuPage()
        {
            InitializeComponent();

            Title = "☰";
            _menuItems = new List<HomeMenuItem>
            {
                new HomeMenuItem {Id = MenuItemType.MonCalendrier, Title="Calendriers Départementaux" },
                new HomeMenuItem {Id = MenuItemType.Parametres, Title="Réglages" },
                new HomeMenuItem {Id = MenuItemType.Recherche, Title="Rechercher un concours" },
                new HomeMenuItem {Id = MenuItemType.Joueurs, Title="Liste/Points des Joueurs" },
                new HomeMenuItem {Id = MenuItemType.TopSH, Title="Top France Seniors Homme" },
                new HomeMenuItem {Id = MenuItemType.TopSF, Title="Top France Seniors Femme" },
                new HomeMenuItem {Id = MenuItemType.TopVH, Title="Top France Vétérans Homme" },
                new HomeMenuItem {Id = MenuItemType.TopVF, Title="Top France Vétérans Femme" },
                new HomeMenuItem {Id = MenuItemType.TopPromo, Title="Top France Promotions" },
                new HomeMenuItem {Id = MenuItemType.TopNC, Title="Top France Non Classés" },
                new HomeMenuItem {Id = MenuItemType.Clubs, Title="Annuaire des Clubs" },
                new HomeMenuItem {Id = MenuItemType.ClassementClubs, Title="Classement National des Clubs" },
                new HomeMenuItem {Id = MenuItemType.Favoris, Title="Concours Favoris" },
                new HomeMenuItem {Id = MenuItemType.Reglement, Title="Règlement officiel" },
                new HomeMenuItem {Id = MenuItemType.SupprimerPubs, Title="Devenir Membre / Supprimer les pubs" },
                new HomeMenuItem {Id = MenuItemType.Contacts, Title="Contact" },
                new HomeMenuItem {Id = MenuItemType.Boutique, Title="La Boutique" },
                new HomeMenuItem {Id = MenuItemType.Calculette, Title="Calculatrice Points de catégorisation" },
                new HomeMenuItem {Id = MenuItemType.BonsPlans, Title="Bons Plans Partenaires" },
            };   
            // Inserting at index 2 puts the nationals entry third, just after Réglages, and shifts
            // every later entry down by one.
            if (Settings.Instance.Pays == "France - Pétanque") _menuItems.Insert(2, new HomeMenuItem { Id = MenuItemType.Nationaux, Title = "Calendrier des Nationaux" });

            ListViewMenu.ItemsSource = _menuItems;

            // This runs before the ItemSelected handler below is attached, so it highlights the
            // first entry without navigating.
            ListViewMenu.SelectedItem = _menuItems[0];

            ListViewMenu.ItemSelected += async (sender, e) =>
            {
                // A cleared selection, or NavigateTo finding no match, arrives here as null and is
                // ignored.
                if (e.SelectedItem == null) return;

                var id = (int)((HomeMenuItem)e.SelectedItem).Id;

                await _rootPage.NavigateFromMenu(id);
            };
        }
        public async Task NavigateTo(MenuItemType menuItemType)

        {

            // FirstOrDefault yields null when the type is not in the list, for example Nationaux
            // when the country setting differs.
            var menuItem = _menuItems.FirstOrDefault(m => m.Id == menuItemType);

            // Changing the selection raises ItemSelected, so the constructor's handler does the
            // actual navigation.
            ListViewMenu.SelectedItem = menuItem;

        }
    }
}
