/*
 * Shows one player's details: the page binds its controls to the given Joueur, keeps it in the
 * Joueur property, and reports an analytics event each time it appears.
 */
using PetanqueCalendriers.Models;
using System.ComponentModel;
using Xamarin.Forms;

namespace PetanqueCalendriers.Views
{
    [DesignTimeVisible(false)]

    public partial class JoueurPage : ContentPage
    {
        public JoueurPage(Joueur joueur)
        {
            InitializeComponent();

            Joueur = joueur;

            BindingContext = joueur;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            AnalyticsHelper.SendEventAnalytics("Affichage_JoueurDetailsPage");
        }

        public Joueur Joueur { get; set; }
    }
}
