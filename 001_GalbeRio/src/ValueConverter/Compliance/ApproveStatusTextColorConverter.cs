/*
 * Maps a bound boolean to a text colour: true gives the NavigationBackgroundColor of a freshly
 * built ColorResourceDictionary, and false gives gray.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.UtilityClass;

namespace GalbeRio.ValueConverter.Compliance
{
    public class ApproveStatusTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This is an unboxing cast, so a null or non-bool value throws instead of falling back
            // to a colour.
            var status = (bool)value;
            var colors = new ColorResourceDictionary();
            return status ? colors.NavigationBackgroundColor : Color.Gray;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
