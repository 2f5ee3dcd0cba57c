/*
 * Shows the re-upload control for a photo answer only when IsUploadSuccess holds false; true, an
 * unset value, a null answer or a non-Answer binding all keep it hidden.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models.ComplianceForm;

namespace GalbeRio.ValueConverter.Compliance
{
    public class PhotoCellAttachmentReuploadVisiblityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var answer = value as Answer;
            if (answer == null)
            {
                return false;
            }
            return answer.IsUploadSuccess.HasValue && answer.IsUploadSuccess.Value == false;

        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
