/*
 * Keeps the page's list of events in step with its calendar. Once attached, the behavior finds the
 * two controls by name, subscribes to three calendar events and fills the list at once. Each of
 * those events rebuilds the whole list from the calendar's data source. Detaching removes the same
 * three handlers and drops both references.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Syncfusion.ListView.XForms;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms;

namespace CustomListAgendaView
{
    /// <summary>
    /// Shows in the page's ListView the events of its Calendar: those of the selected day, or of
    /// the displayed month when no day is selected, ordered by start time.
    /// </summary>
    public class CalendarBehavior : Behavior<ContentPage>
    {
        private SfCalendar _calendar;
        private SfListView _listView;

        protected override void OnAttachedTo(ContentPage page)
        {
            base.OnAttachedTo(page);

            // The page must name an SfCalendar "Calendar" and an SfListView "ListView": both are
            // used below without a null check.
            _calendar = page.FindByName<SfCalendar>("Calendar");
            _listView = page.FindByName<SfListView>("ListView");

            _calendar.SelectionChanged += Calendar_SelectionChanged;
            _calendar.MonthChanged += Calendar_MonthChanged;
            // A new data source (a reload) must show too when no selection change follows it.
            _calendar.PropertyChanged += Calendar_PropertyChanged;

            RefreshList();
        }

        protected override void OnDetachingFrom(ContentPage page)
        {
            _calendar.SelectionChanged -= Calendar_SelectionChanged;
            _calendar.MonthChanged -= Calendar_MonthChanged;
            _calendar.PropertyChanged -= Calendar_PropertyChanged;
            _calendar = null;
            _listView = null;

            base.OnDetachingFrom(page);
        }

        private void Calendar_SelectionChanged(object sender, Syncfusion.SfCalendar.XForms.SelectionChangedEventArgs e)
        {
            RefreshList();
        }

        private void Calendar_MonthChanged(object sender, MonthChangedEventArgs e)
        {
            RefreshList();
        }

        private void Calendar_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SfCalendar.DataSource))
            {
                RefreshList();
            }
        }

        private void RefreshList()
        {
            // With no data source the list is emptied rather than left showing the previous
            // events.
            var events = _calendar.DataSource;
            if (events == null)
            {
                _listView.ItemsSource = null;
                return;
            }

            // A null SelectedDate means no day is chosen, so the month shown decides. For example,
            // with DisplayDate in June 2026 the list holds every June 2026 event, earliest first;
            // selecting 13 June narrows it to that day's events.
            DateTime? day = _calendar.SelectedDate;
            DateTime month = _calendar.DisplayDate;
            // A new list is built each time, so ItemsSource is replaced rather than updated in
            // place.
            _listView.ItemsSource = events
                .Where(ev => day != null
                    ? ev.StartTime.Date == day.Value.Date
                    : ev.StartTime.Year == month.Year && ev.StartTime.Month == month.Month)
                .OrderBy(ev => ev.StartTime)
                .ToList();
        }
    }
}
