/*
 * Turns a nullable bool into an image file name for bindings. true gives "thumbs_up.png"; false,
 * null or a value that is not a bool gives an empty string. Only one direction is supported,
 * because ConvertBack throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace GalbeRio.Views.Common.BroadcastMessages
{
    public class ImageConfirmedConverter : IValueConverter
    {
        #region IValueConverter implementation

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // For a value that is not a bool, as yields null, which falls through to the final
                // return.
                var seenResult = value as bool?;
                if (seenResult.HasValue)
                {
                    if ((bool)seenResult == false)
                    {
                        return "";
                    }
                    else
                    {
                        return "thumbs_up.png";
                    }
                }
            }

            return "";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
