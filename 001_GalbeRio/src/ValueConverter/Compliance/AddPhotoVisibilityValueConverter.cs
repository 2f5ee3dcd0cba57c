/*
 * Returns true for any bound image name other than the upload placeholder, so the photo shows once
 * a real image replaces it; a null or non-string value returns false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace GalbeRio.ValueConverter.Compliance
{
    public class AddPhotoVisibilityValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string imageName = value as string;

            if (imageName == null)
            {
                return false;
            }

            return !imageName.Equals("icon_upload.png");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
