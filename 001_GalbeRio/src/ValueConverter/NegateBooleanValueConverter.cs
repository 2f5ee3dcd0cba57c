using System;
using System.Globalization;
using Xamarin.Forms;

namespace GalbeRio.ValueConverter
{
    /// <summary>
    /// Turns true into false and false into true, both ways, so a view can show while a flag is
    /// off.
    /// </summary>
    public class NegateBooleanValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
