using System;
using System.Globalization;
using PetanqueCalendriers;
using Xamarin.Forms;

namespace CustomListAgendaView
{
    /// <summary>
    /// A competition's colour, as its calendar event gets it: blue without user data, red with
    /// some. Anything that is not a Concours gets the default colour.
    /// </summary>
    public class ConcoursToLigneColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Concours concours)
            {
                return concours.HasData ? Color.Red : Color.Blue;
            }

            return Color.Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
