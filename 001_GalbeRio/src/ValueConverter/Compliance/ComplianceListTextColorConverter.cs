/*
 * Colours a compliance status text red when it contains the exact, case-sensitive word Failed, so
 * Upload Failed is red while failed stays black; null or non-string values are black.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace GalbeRio.ValueConverter.Compliance
{
    public class ComplianceListTextColorConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var status = value as string;
            if (status == null)
            {
                return Color.Black;
            }

            return status.Contains("Failed") ? Color.Red : Color.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
