using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PetanqueCalendriers.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RappelsPage : ContentPage
    {
        public Concours Concours { get; set; }
        public MainPage MainPage { get; set; }
        public RappelsPage(Concours concours)
        {
            InitializeComponent();
            Concours = concours;
            // A competition read back from Settings (a favourite) has reminders without their
            // link, which they need to schedule notifications.
            foreach (var r in concours.Rappels)
            {
                r.Concours = concours;
            }
            // The XAML binds StartTime, Subject and Rappels directly on the competition.
            this.BindingContext = concours;
            // Null when the app's root page is not a MainPage, such as a NavigationPage wrapping
            // it, because "as" does not throw.
            MainPage = Application.Current.MainPage as MainPage;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // The reminders changed on this page are saved with the competition.
            PetanqueCalendriers.Models.Settings.Instance.SaveConcours(Concours);
        }
    }
}
