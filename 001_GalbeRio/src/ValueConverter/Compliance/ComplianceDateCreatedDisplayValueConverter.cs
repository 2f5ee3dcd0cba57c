/*
 * Formats a bound DateTime as a day-first date with 24-hour time; any other value type throws at
 * the cast.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace GalbeRio.ValueConverter.Compliance
{
    public class ComplianceDateCreatedDisplayValueConverter  : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The slash takes the current culture's date separator rather than the culture
            // argument, and HH runs 00 to 23.
            const string dateFormat = "dd/MM/yyyy HH:mm:ss";
            var dateCreated = (DateTime)value;
            return dateCreated.ToString(dateFormat);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
