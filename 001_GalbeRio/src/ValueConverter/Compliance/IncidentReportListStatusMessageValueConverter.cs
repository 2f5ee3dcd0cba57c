/*
 * Produces the status label for a submitted incident report, returning at the first match. A
 * pending upload comes first, then a missing Status, then a non-zero NotificationID, then the
 * submit tag. Any other Status is shown with its first letter capitalised by StringUtility.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Helpers;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.UtilityClass;
using static GalbeRio.Common.Constants;

namespace GalbeRio.ValueConverter.Compliance
{
    public class IncidentReportListStatusMessageValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var submitted = (ComplianceSubmitted)value;
            if (submitted == null)
            {
                return string.Empty;
            }
       
            if (submitted.UploadStatus == IncidentReporUploadStatus.Pending)
            {
                return INCIDENT_REPORT_UPLOAD_REPORT_STATUS;
            }

            // Status is checked before NotificationID here, so a report with no Status and a
            // NotificationID reads as failed, while its list colour is dark red either way.
            if (submitted.Status == null)
            {
                return INCIDENT_REPORT_FAILED_REPORT_STATUS;
            }

            if (submitted.NotificationID != 0)
            {
                return INCIDENT_REPORT_UPLOAD_UPDATE_REPORT_STATUS;
            }
            return submitted.Status.ToLower().Equals(INCIDENT_REPORT_SUBMIT_TAG) ? INCIDENT_REPORT_SUBMITTED_REPORT_STATUS : StringUtility.CapitalizeFirstLetter(submitted.Status);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
