/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PetanqueCalendriers.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemConcoursView : ContentPage
	{
		public ItemConcoursView ()
		{
            // Builds the controls declared in XAML; code using them must come after.
            InitializeComponent ();
        }
	}
}
