using System;
using System.Globalization;
using Xamarin.Forms;

namespace CustomListAgendaView
{
    /// <summary>
    /// The hour of a date, e.g. "14:00"; anything that is not a date is shown as its text.
    /// </summary>
    public class DateTimeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime date)
            {
                return date.ToString("HH:mm", CultureInfo.InvariantCulture);
            }

            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
