/*
 * Inverts a boolean binding in both directions.
 */
using System;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Globalization;
using CustomListAgendaView;

namespace CustomListAgendaView
{
    public class NegateBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-bool value throws InvalidCastException, and null throws
            // NullReferenceException.
            return !(bool)value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
