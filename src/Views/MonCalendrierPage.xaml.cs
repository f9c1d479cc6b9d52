/*
 * Loads competition events into a calendar and a list on the same page, then keeps the page title
 * in step with the shown month or the selected day. OnAppearing compares the cached department
 * string and country with Settings, and reloads only when one differs or NeedToReload is set. In
 * "nationaux" mode it loads a single national list; otherwise it loads department events and
 * groups the list by department when there are several. Calendar events rewrite the title, and
 * tapping a list item opens a ConcoursPage for the bound Concours.
 */
using System;
using System.Collections.Generic;
using CustomListAgendaView;
using PetanqueCalendriers.ConcoursLoader;
using PetanqueCalendriers.Models;
using Syncfusion.ListView.XForms;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PetanqueCalendriers.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class MonCalendrierPage : ContentPage
    {
        /// <summary>
        /// Department string from Settings as of the last load. It stays null until the first load,
        /// and a "-" in it means several departments.
        /// </summary>
        string _departementsAvecLimitrophes;
        private string _pays;
        private string _mode;
        /// <summary>
        /// The first MonthChanged keeps the current selection. Every later one clears it.
        /// </summary>
        bool _firstLaunch = true;
        /// <summary>
        /// Upper-cased long French month name plus year, set by Calendar_MonthChanged. It is used
        /// as the title when no day is selected and stays null until the first month change.
        /// </summary>
        string _currentMonthAndYear = null;

        public MonCalendrierPage(string mode)
        {
            InitializeComponent();
            // The Android toolbar icon shows the expanded state here, and Item_Clicked swaps it on
            // each toggle.
            if (Device.RuntimePlatform == "Android")
            {
                toolBarUpDown.IconImageSource = ImageSource.FromFile("collapseUp.png");
            }

            _mode = mode;

            Title = "Chargement en cours...";

            // The page binds to the shared view model, whose IsBusy flag OnAppearing raises and
            // lowers.
            BindingContext = MainPage.MainViewModel;
        }

        public void AttachNewCalendar(CalendarEventCollection calendar)
        {
            try
            {
                // Only the calendar-and-list grid switches to the new collection; the page keeps
                // the view model as its context.
                this.calendarAndList.BindingContext = calendar;

                // The title is skipped until a load has stored the departments. OnAppearing stores
                // them before calling this method, so its calls always reach this branch.
                if (_departementsAvecLimitrophes != null)
                {
                    InitTitle();
                    ReselectDate();
                }
            }
            catch
            {
                // The alert is not awaited because this method is synchronous.
                DisplayAlert("Alert", "Erreur sur la méthode AttachCalendar", "OK");
                Title = "Erreur interne : AttachCalendar";
            }

        }

        /// <summary>
        /// Moves the selection to January 1 of the same year and then back, so the final assignment
        /// differs from the current value. The restored date keeps only year, month and day.
        /// </summary>
        private void ReselectDate()
        {
            if (Calendar.SelectedDate != null)
            {
                try
                {
                    DateTime dateTime = (DateTime)Calendar.SelectedDate;
                    DateTime oldDateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);

                    Calendar.SelectedDate = new DateTime(dateTime.Year, 1, 1);
                    Calendar.SelectedDate = oldDateTime;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Other code in the assembly sets this to force a reload. Only the department path resets
        /// it after loading.
        /// </summary>
        public bool NeedToReload { get; internal set; } = false;

        /// <summary>
        /// False when nothing has loaded yet (null) and when there is one department without a "-".
        /// </summary>
        private bool HasMultipleDepartements =>
           _departementsAvecLimitrophes != null && _departementsAvecLimitrophes.Contains("-");

        void InitTitle()
        {
            InitTitleFromSelectedDate();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // The busy flag is cleared at the end even when loading fails, because the try blocks
            // catch every exception first.
            MainPage.MainViewModel.IsBusy = true;
            try
            {
                // An advertising failure must not stop the calendar from loading, so it is
                // ignored.
                App.ShowPubs(false, 500);
            }
            catch
            {
            }

            try
            {
                AnalyticsHelper.SendEventAnalytics("Affichage_MonCalendrier");

                CalendarEventCollection calendar = null;

                // Reloads only when the department list or country has changed since the last
                // appearance, or when ConcoursPage asked for it, so coming back from an unchanged
                // competition keeps the loaded calendar and the selection.
                if (_departementsAvecLimitrophes != Settings.Instance.DepartmentsListAsOneString
                    || _pays != Settings.Instance.Pays || NeedToReload)
                {
                    // The new settings are cached before awaiting, so later appearances compare
                    // against these values.
                    _departementsAvecLimitrophes = Settings.Instance.DepartmentsListAsOneString;
                    _pays = Settings.Instance.Pays;

                    if (_mode != "nationaux")
                    {
                        AnalyticsHelper.SendEventAnalytics("Chargement_MonCalendrier_departements");
                        AnalyticsHelper.SendEventAnalytics("Chargement_MonCalendrier_departements_" + Settings.Instance.MainDepartment);

                        Title = "Chargement en cours...";

                        calendar = await CalendarEventLoader.GetCalendarEventCollection(SetTitle,
                            reload: NeedToReload);
                        NeedToReload = false;
                        // Grouping is set before the collection is attached to the grid.
                        GroupListViewIfNeeded();
                    }

                    if (_mode == "nationaux")
                    {
                        AnalyticsHelper.SendEventAnalytics("Chargement_MonCalendrier_nationaux");

                        calendar = await CalendarEventLoader.GetCalendarEventCollection(new List<string> { "Nationaux" }, SetTitle,
                            national: true);
                    }

                    AttachNewCalendar(calendar);

                    try
                    {
                        // Re-entering the page runs this block again, and the count check keeps
                        // the behavior to a single instance.
                        if (Behaviors.Count == 0)
                        {
                            Behaviors.Add(new CalendarBehavior());
                        }
                    }
                    catch (Exception exc)
                    {
                        await DisplayAlert("Erreur de chargement ", "Erreur sur MonCalendrierPage.OnAppearing CalendarBehavior :  " + exc.Message, "OK");
                    }

                    InitTitle();
                }
            }
            catch (Exception exception)
            {
                await DisplayAlert("Alert", "Erreur sur le chargement du calendrier, vérifiez votre connexion. Message : " + exception.Message, "OK");
                Title = "Erreur de chargement du calendrier";
            }

            MainPage.MainViewModel.IsBusy = false;
        }

        private void GroupListViewIfNeeded()
        {
            if (HasMultipleDepartements)
            {
                // Clearing first stops descriptors from piling up on repeated reloads. Items are
                // then grouped by the Departement of each bound object.
                ListView.DataSource.GroupDescriptors.Clear();
                ListView.DataSource.GroupDescriptors.Add(new Syncfusion.DataSource.GroupDescriptor()
                {
                    PropertyName = "BindingContext.Departement"
                });
            }
        }

        /// <summary>
        /// Passed to the loader as a callback so the loader can write the page title.
        /// </summary>
        public void SetTitle(string title)
        {
            Title = title;
        }


        /// <summary>
        /// Folds the calendar away so the list fills the page, or unfolds it again.
        /// </summary>
        private void Item_Clicked(object sender, EventArgs e)
        {
            Calendar.IsVisible = !Calendar.IsVisible;
            // Row 0 holds the calendar. A height of zero gives the whole page to the list, and
            // Star restores the shared layout.
            calendarAndList.RowDefinitions[0].Height = Calendar.IsVisible ? GridLength.Star : new GridLength(0);
            if (Device.RuntimePlatform == "Android")
            {
                toolBarUpDown.IconImageSource = ImageSource.FromFile(Calendar.IsVisible ? "collapseUp.png" : "collapseDown.png");
            }
        }

        private void ListView_ItemTapped_1(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // Only calendar events open a page; their BindingContext is cast to Concours. The push
            // is not awaited.
            if (e.ItemData is CalendarInlineEvent)
            {
                var item = (e.ItemData as CalendarInlineEvent).BindingContext as Concours;
                Navigation.PushAsync(new ConcoursPage(item));
            }
        }

        private void Calendar_MonthChanged(object sender, MonthChangedEventArgs e)
        {
            int month = e.CurrentValue.Month;

            _currentMonthAndYear = MonthToFrenchCourtConverter.GetLongFrenchMonth(month).ToUpper() +
                " " + e.CurrentValue.Year.ToString();

            Title = (_mode == "nationaux" ? "Nationaux " : "") + _currentMonthAndYear;

            // With a single department, its string follows a dash, for example "<MONTH> <year> -
            // <departement>".
            if (!HasMultipleDepartements)
            {
                Title += " - " + _departementsAvecLimitrophes;
            }

            // Clears the selection so a day picked in one month does not stay selected after
            // navigating away.
            if (!_firstLaunch)
            {
                Calendar.ClearSelection();
                return;
            }

            _firstLaunch = false;
        }

        private void Calendar_SelectionChanged(object sender, Syncfusion.SfCalendar.XForms.SelectionChangedEventArgs e)
        {
            InitTitleFromSelectedDate();
        }

        /// <summary>
        /// Builds the title in pieces. An optional "Nationaux " prefix comes first, then "du " plus
        /// the day, upper-cased month and year when a date is selected, else the cached
        /// month-and-year. A department suffix follows when only one department is loaded.
        /// </summary>
        private void InitTitleFromSelectedDate()
        {
            string title = string.Empty;

            if (_mode == "nationaux")
            {
                title = "Nationaux ";
            }

            if (Calendar.SelectedDate != null)
            {
                if (_mode == "nationaux")
                {
                    title += "du ";
                }

                title += ((DateTime)Calendar.SelectedDate).Day.ToString() +
                           " " +
                           MonthToFrenchCourtConverter.GetLongFrenchMonth(((DateTime)Calendar.SelectedDate).Month).ToUpper()
                            + " " + ((DateTime)Calendar.SelectedDate).Year.ToString();
            }
            else
            {
                title += _currentMonthAndYear;
            }

            if (!HasMultipleDepartements)
            {
                title += " - " + _departementsAvecLimitrophes;
            }

            Title = title;
        }
    }
}
