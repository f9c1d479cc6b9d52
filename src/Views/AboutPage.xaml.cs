/*
 * Xamarin.Forms page code-behind that only builds the layout declared in its XAML.
 */
using PetanqueCalendriers.ViewModels;
using System.ComponentModel;
using Xamarin.Forms;

namespace PetanqueCalendriers.Views
{
    [DesignTimeVisible(false)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            // Creates the page's XAML elements; none exist before this call.
            InitializeComponent();
        }
    }
}
