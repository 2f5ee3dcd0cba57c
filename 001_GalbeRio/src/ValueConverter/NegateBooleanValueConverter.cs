using System;
using System.Globalization;
using Xamarin.Forms;

namespace GalbeRio.ValueConverter
{
    /// <summary>
    /// Turns true into false and back, both ways; a value that is not a bool reads as false and so
    /// gives true.
    /// </summary>
    public class NegateBooleanValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool boolValue && boolValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool boolValue && boolValue);
        }
    }
}
