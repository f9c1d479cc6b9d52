/*
 * Loads a PDF embedded in the assembly and sets its stream as the page's binding context, then
 * logs an analytics event whenever the page appears.
 */
using System.ComponentModel;
using System.IO;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PetanqueCalendriers.Views
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReglementPage : ContentPage
    {
        public ReglementPage()
        {
            InitializeComponent();
            Stream inputStream = GetEmbeddedResourceStream("PetanqueCalendriers", "REGLEMENT2022.pdf");

            // GetManifestResourceStream returns null when no resource matches the name, so the
            // binding context then stays unset.
            if (inputStream != null)
            {
                this.BindingContext = inputStream;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            AnalyticsHelper.SendEventAnalytics("Affichage_ReglementPage");
        }

        public Stream GetEmbeddedResourceStream(string namespacename, string filename)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // Here the name becomes "PetanqueCalendriers.REGLEMENT2022.pdf", which must match the
            // manifest resource name exactly.
            string manifestResourcePath = namespacename + "." + filename;
            return assembly.GetManifestResourceStream(manifestResourcePath);
        }
    }
}
