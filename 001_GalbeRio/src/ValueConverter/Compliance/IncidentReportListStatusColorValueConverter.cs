/*
 * Chooses the list colour for a submitted incident report by checking its fields in a fixed order
 * and returning at the first match. A pending upload is orange, and a non-zero NotificationID or a
 * missing Status is dark red. A Status equal to the submit tag is dark green, and anything else
 * takes the draft colour from ColorResourceDictionary.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.UtilityClass;
using static GalbeRio.Common.Constants;

namespace GalbeRio.ValueConverter.Compliance
{
    public class IncidentReportListStatusColorValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This is a hard cast, so a non-null value of another type throws; only null reaches
            // the white fallback.
            var submitted = (ComplianceSubmitted)value;
            if (submitted == null)
            {
                return Color.White;
            }
            var resource = new ColorResourceDictionary();
            if (submitted.UploadStatus == IncidentReporUploadStatus.Pending)
            {
                return Color.Orange;
            }

            if (submitted.NotificationID != 0 && submitted.UploadStatus == IncidentReporUploadStatus.Success)
            {
                return Color.DarkRed;
            }

            if (submitted.Status == null)
            {
                return Color.DarkRed;
            }

            if (submitted.NotificationID != 0)
            {
                return Color.DarkRed;
            }

            return submitted.Status.ToLower().Equals(INCIDENT_REPORT_SUBMIT_TAG) ? Color.DarkGreen : (Color)resource[ColorResourceDictionary.IncidentReportDraftColor];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
