/*
 * Turns a nullable bool into a status image name. false gives "warning_icon.png", true gives
 * "thumbs_up.png", and null or a value that is not a bool gives an empty string. ConvertBack
 * throws, so bindings using this converter must be one-way.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace GalbeRio.Views.Common.BroadcastMessages
{
    public class SyncConverter : IValueConverter
    {
        #region IValueConverter implementation

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // For a value that is not a bool, as yields null, which falls through to the final
                // return.
                var syncResult = value as bool?;
                if (syncResult.HasValue)
                {
                    if ((bool)syncResult == false)
                    {
                        return "warning_icon.png";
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
