using System;
using System.Globalization;
using Xamarin.Forms;

namespace CustomListAgendaView
{
    /// <summary>
    /// The French long date and the hour, e.g. "samedi 13 juin 2026 à 14:00"; anything that is not
    /// a date is shown as its text.
    /// </summary>
    public class DateTimeToLongStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime date)
            {
                return DateToFrenchLongConverter.GetFrenchLongDate(date) + " à " + date.ToString("HH:mm", CultureInfo.InvariantCulture);
            }

            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
