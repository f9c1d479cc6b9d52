/*
 * Shows a forum's messages once the user is signed in. The constructor keeps the forum's title,
 * subtitle and key and tries to load at once. OnAppearing starts a sign-in when needed and hands
 * LoadViewModel to it as the callback, so loading resumes after login. The refresh button reloads
 * the messages and reports whether any are new.
 */
using PetanqueCalendriers.Models;
using PetanqueCalendriers.ViewModels;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PetanqueCalendriers.Views
{
    [DesignTimeVisible(false)]
    public partial class ForumPage : ContentPage
    {
        /// <summary>
        /// These three values are passed unchanged to each ForumViewModel that LoadViewModel
        /// builds.
        /// </summary>
        private string _titre;
        private string _soustitre;
        private string _key;
        private MainViewModel _mainViewModel;
        private double _lastScroll;

        public ForumPage(MainViewModel mainViewModel, string titre, string soustitre, string key)
        {
            InitializeComponent();
            _mainViewModel = mainViewModel;
            _titre = titre;
            _soustitre = soustitre;
            _key = key;

            try
            {
                LoadViewModel();
            }
            catch(Exception)
            {
                Title = "Erreur de chargement du forum";
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            AnalyticsHelper.SendEventAnalytics("Affichage_ForumPage");

            // Once connected the constructor loads the messages, so only the sign-in shows the
            // loading title, which LoadViewModel sets back.
            if(!MainPage.MainViewModel.SocialLoginViewModel.IsConnected)
            {
                Title = "Chargement en cours...";
                await MainPage.MainViewModel.SocialLoginViewModel.Login(LoadViewModel);
            }
        }

        public ForumViewModel ForumViewModel { get; set; }

        public async void LoadViewModel()
        {
            // When not signed in this does nothing, and the page waits for the Login callback to
            // call it again.
            if(MainPage.MainViewModel.SocialLoginViewModel.IsConnected)
            { 
                try
                {
                    // Each call builds a new view model, which replaces any earlier one.
                    ForumViewModel = new ForumViewModel(_mainViewModel, _titre, _soustitre, _key);
                    ForumViewModel.IsBusy = true;
                    await ForumViewModel.LoadMessages();
                    // Binding happens only after LoadMessages finishes, so the page binds to a
                    // filled list. The empty catch keeps the earlier binding and title.
                    BindingContext = ForumViewModel;
                    Title = "Forum";
                    ForumViewModel.IsBusy = false;
                    await Task.Delay(500);
                }
                catch { }
            }
        }
        private async void raffraichirButton_Clicked(object sender, EventArgs e)
        {
            if (ForumViewModel == null)
                return;

            raffraichir.Text = "Chargement en cours...";
            // Only the message count is compared. For example, 20 before and 20 after shows "Pas
            // de nouveaux messages...", while 23 after clears the label.
            var messageCount = ForumViewModel.Messages.Count;
            await ForumViewModel.LoadMessages();
            var c = ForumViewModel.Messages.Count;
            if (messageCount == c)
            {
                raffraichir.Text = "Pas de nouveaux messages...";
            }
            else
                raffraichir.Text = "";

            // The button stays hidden for about ten seconds, which limits how often users can
            // reload.
            raffraichirButton.IsVisible = false;
            await Task.Delay(5000);
            raffraichir.Text = "";
            await Task.Delay(5000);
            raffraichir.Text = "Recharger...";
            raffraichirButton.IsVisible = true;
        }
    }
}
