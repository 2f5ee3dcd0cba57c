/*
 * Builds the login content margin from the bound screen height: 20 at each side, 0 on top and a
 * tenth of the height at the bottom.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace GalbeRio.ValueConverter.Login
{
    public class LoginContentMarginValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Parsing the value's text uses the current culture; for example, 800 gives
            // Thickness(20, 0, 20, 80).
            double screenHeightDouble = double.Parse(value.ToString());

            double bottomMargin = screenHeightDouble * (0.1);

            return new Thickness(20, 0, 20, bottomMargin);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
