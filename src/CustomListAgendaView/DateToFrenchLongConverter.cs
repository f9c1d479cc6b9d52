using System;
using System.Globalization;
using Xamarin.Forms;

namespace CustomListAgendaView
{
    /// <summary>
    /// Writes a date the French long way, e.g. "samedi 13 juin 2026"; anything that is not a date
    /// is shown as its text.
    /// </summary>
    public class DateToFrenchLongConverter : IValueConverter
    {
        private static readonly string[] Jours = { "dimanche", "lundi", "mardi", "mercredi", "jeudi", "vendredi", "samedi" };

        public static string GetFrenchLongDate(DateTime date)
        {
            return Jours[(int)date.DayOfWeek] + " " + date.Day + " " + MonthToFrenchCourtConverter.GetLongFrenchMonth(date.Month) + " " + date.Year;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime date)
            {
                return GetFrenchLongDate(date);
            }

            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
