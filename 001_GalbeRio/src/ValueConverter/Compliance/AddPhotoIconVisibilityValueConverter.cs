/*
 * Shows the add-photo icon only while the bound image name is the upload placeholder and the Image
 * passed as ConverterParameter is visible; any other input yields false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace GalbeRio.ValueConverter.Compliance
{
    public class AddPhotoIconVisibilityValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string imageName = value as string;
            Image imageAdd = parameter as Image;

            if (imageAdd == null)
            {
                return false;
            }

            if (imageName == null)
            {
                return false;
            }

            // Equals here is ordinal and case-sensitive, and IsVisible is read at the moment of
            // conversion.
            return imageName.Equals("icon_upload.png") && imageAdd.IsVisible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
