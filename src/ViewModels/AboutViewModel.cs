/*
 * Page view model whose constructor only sets its title to "About".
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace PetanqueCalendriers.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        public AboutViewModel()
        {
            Title = "About";
        }

        public ICommand OpenWebCommand { get; }
    }
}
