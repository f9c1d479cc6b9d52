
/*
 * A modal page that offers two ways to close itself by popping the modal stack, plus menu handlers
 * that open fixed web pages in the device browser through Xamarin.Essentials.
 */
using System;
using System.Runtime.ConstrainedExecution;

using Xamarin.Forms;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml.Internals;

namespace PetanqueCalendriers.Views
{
	public partial class ContactsXamlPage : ContentPage
    {
        public ContactsXamlPage()

        {
            // Builds the page from its XAML, which also wires these handlers to the controls.
            InitializeComponent();
        }

     

        /// <summary>
        /// Does the same as the quit handler: it only closes the modal.
        /// </summary>
        public async void OnButtonEnregistrerClicked(object sender, EventArgs args)
        {
            await Navigation.PopModalAsync();
        }

        public async void OnButtonQuitterClicked(object sender, EventArgs args)
        {
            await Navigation.PopModalAsync();
        }

        public async void On1MenuClicked(object sender, EventArgs args)
        {
            // Opening the browser leaves this page on the stack, so the user comes back to it
            // afterwards.
            await Browser.OpenAsync("https://www.facebook.com/exampleboulesapp");
        }
        async void OnAjoutConcoursMenuClicked(object sender, EventArgs e)
        {

            await Browser.OpenAsync("https://www.boules-agenda.example/concours");
        }
        async void OnAfficheMenuClicked(object sender, EventArgs e)
        {

            await Browser.OpenAsync("https://www.boules-agenda.example/affiche-application");
        }
    }
}
