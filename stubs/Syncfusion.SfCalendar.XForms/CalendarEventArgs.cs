// Stand-in for the event arguments of Syncfusion's SfCalendar (not served here): the month now shown, and a
// change of the selected date.
using System;

namespace Syncfusion.SfCalendar.XForms
{
    public class MonthChangedEventArgs : EventArgs
    {
        public MonthChangedEventArgs(DateTime currentValue)
        {
            CurrentValue = currentValue;
        }

        /// <summary>First day of the month now shown.</summary>
        public DateTime CurrentValue { get; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
    }
}
