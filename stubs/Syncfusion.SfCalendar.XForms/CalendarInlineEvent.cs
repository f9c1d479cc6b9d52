// Stand-in for Syncfusion's CalendarInlineEvent and CalendarEventCollection (not served here): one calendar
// event (times, subject, colour, the object it comes from) and the observable list the calendar shows.
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    public class CalendarInlineEvent
    {
        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public string Subject { get; set; }

        public Color Color { get; set; }

        public object BindingContext { get; set; }
    }

    public class CalendarEventCollection : ObservableCollection<CalendarInlineEvent>
    {
    }
}
