/*
 * Shows N/A in place of a null or empty name and passes any other string through unchanged,
 * including text made only of whitespace.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace GalbeRio.ValueConverter.MyRoster
{
    public class MyRosterNameNotAvailableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "N/A";
            }

            // This is a cast rather than as, so a non-null value that is not a string throws.
            string nameToConvert = (string) value;

            if (nameToConvert == "")
            {
                return "N/A";
            }

            return nameToConvert;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
