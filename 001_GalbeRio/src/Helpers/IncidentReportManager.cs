/*
 * Saves or updates an incident report in the background. Each call writes the report to the local
 * cache, waits a second, raises a pending local notification and a progress message keyed by the
 * report's NotificationID, and then starts the upload. On Android the upload is handed to the
 * platform incident report service by notification ID. On other platforms the manager calls the
 * form service itself, then either caches the server copy and announces success, or marks the
 * cached report Failed and announces failure. The NotificationID ties one report's cache entry,
 * notifications and MessagingCenter messages together.
 */
#region Using Directives
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Interfaces;
#endregion

namespace GalbeRio.Helpers
{
    public class IncidentReportManager
    {
        /// <summary>
        /// Shared instance, created on the first GetInstance call; the constructor is public, so
        /// separate instances can still be built.
        /// </summary>
        private static IncidentReportManager Instance;
        IIncidentReportService _incidentReportService = null;
        IIncidentReportFormService _incidentReportFormService = null;
        ILocalPushNotificationService _pushNotificationService = null;
        #region Constructor
        /// <summary>
        /// Returns the shared IncidentReportManager
        /// </summary>
        public static IncidentReportManager GetInstance()
        {
            if (Instance == null)
            {
                Instance = new IncidentReportManager();
            }
            return Instance;
        }

        public IncidentReportManager()
        {
            // Services are resolved once, at construction, and kept for the life of this instance.
            _incidentReportService = DependencyService.Get<IIncidentReportService>();
            _incidentReportFormService = DependencyService.Get<IIncidentReportFormService>();
            _pushNotificationService = DependencyService.Get<ILocalPushNotificationService>();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Will save a report to cache, create a push notification and upload the Incident report.
        /// </summary>
        /// <param name="compliance"></param>
        public void SaveReport(Compliance compliance)
        {
            // The task is not returned, so callers get control back at once and cannot await the
            // upload or observe its exceptions.
            Task.Run(async () =>
            {
                // The report is cached before the notification and the progress message are sent,
                // so it is already stored locally under its NotificationID when they go out.
                await CachedData.Instance.CachedIncidentReport.AddOrUpdateIncidentReport(compliance);
                await Task.Delay(1000);
                _pushNotificationService.CreateNotification("Incident report", string.Format(Constants.PUSH_NOTIFICATION_IR_PENDING_UPDATE, compliance.Title), compliance.NotificationID);
                // The progress message carries only the notification ID, not the report.
                MessagingCenter.Send<object, int>(this, Constants.MessagingCenterKey.IncidentReportProgress.ToString(), compliance.NotificationID);
                if (Device.RuntimePlatform == Device.Android)
                {
                    // The Android service receives just the notification ID; the report object
                    // itself is not passed.
                    _incidentReportService.SaveIncidentReport(compliance.NotificationID);
                }
                else
                {
                    await SaveNewIncidentReportIOS(compliance);
                }
            });
        }

        /// <summary>
        /// Will update report in cache, create a push notification and succesfully update it on the server.
        /// </summary>
        /// <param name="compliance"></param>
        public void UpdateReport(Compliance compliance, bool isCustomer, ReportType reportType)
        {
            Task.Run(async () =>
            {
                // Same sequence as SaveReport: cache, one-second pause, pending notification,
                // progress message, then the platform-specific upload.
                await CachedData.Instance.CachedIncidentReport.AddOrUpdateIncidentReport(compliance);
                await Task.Delay(1000);
                _pushNotificationService.CreateNotification("Incident report", string.Format(Constants.PUSH_NOTIFICATION_IR_PENDING_UPDATE, compliance.Title), compliance.NotificationID);
                MessagingCenter.Send<object, int>(this, Constants.MessagingCenterKey.IncidentReportProgress.ToString(), compliance.NotificationID);

                if (Device.RuntimePlatform == Device.Android)
                {
                    // Passes isCustomer along with the ID; reportType is not used anywhere in this
                    // method.
                    _incidentReportService.UpdateIncidentReport(compliance.NotificationID, isCustomer);
                }
                else
                {
                    await UpdateIncidentReportIOS(compliance, isCustomer);
                }
            });
        }

        /// <summary>
        /// Updates notification status in UI to failed
        /// </summary>
        public void UpdateNotificationToFailed(int notificationId, string title)
        {
            // On any platform other than Android this call does nothing.
            if (Device.RuntimePlatform == Device.Android)
            {
                _incidentReportService.UpdateNotificationToFailed(notificationId, title);
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Update local data in - Synchronize IR data from this device with server for Incident Report
        /// </summary>
        /// <param name="compliance">Compliance of Incident Report</param>
        /// <param name="isCustomer">Is a customer</param>
        /// <returns></returns>
        async Task UpdateIncidentReportIOS(Compliance compliance, bool isCustomer)
        {
            // The form service may return null, which this method treats as a failure.
            Compliance updatedReport = await _incidentReportFormService.UpdateReport(compliance, isCustomer);
            if (updatedReport != null)
            {
                // These two local fields are copied onto the server copy before the success check,
                // so they are set even when that copy is later discarded.
                updatedReport.PatrolSiteName = compliance.PatrolSiteName;
                updatedReport.IsManagerAccessedReport = compliance.IsManagerAccessedReport;
            }
            await Task.Delay(1000);//a hack. Add a timing gap before sending a success notification.
            // Success needs a non-null result with a nonzero ComplianceID; a returned report whose
            // ComplianceID is 0 still takes the failure branch.
            if (updatedReport != null && updatedReport.ComplianceID != 0)
            {
                // The pending NotificationID is reused, so the success notification and the UI
                // message refer to the same ID as the earlier pending ones.
                updatedReport.NotificationID = compliance.NotificationID;
                updatedReport.UploadStatus = IncidentReporUploadStatus.Success;
                // Keeps the local ComplianceID on the server copy alongside the ID the server
                // returned.
                updatedReport.LocalReferenceComplianceID = compliance.ComplianceID;
                await CachedData.Instance.CachedIncidentReport.AddOrUpdateIncidentReport(updatedReport);
                _pushNotificationService.CreateNotification("Incident report", string.Format(Constants.PUSH_NOTIFICATION_IR_UPDATE_SUCCESS, compliance.Title), compliance.NotificationID);
                // Success subscribers receive the whole updated report, while failure subscribers
                // get only the notification ID.
                MessagingCenter.Send<object, Compliance>(this, Constants.MessagingCenterKey.IncidentReportSuccessUI.ToString(), updatedReport);
            }
            else
            {
                // On failure the cached report goes back to Failed so it can be changed and sent
                // again.
                await CachedData.Instance.CachedIncidentReport.UpdateStatus(compliance.NotificationID, IncidentReporUploadStatus.Failed);
                _pushNotificationService.CreateNotification("Incident report", string.Format(Constants.PUSH_NOTIFICATION_IR_UPDATE_FAILED, compliance.Title), compliance.NotificationID);
                MessagingCenter.Send<object, int>(this, Constants.MessagingCenterKey.IncidentReportFailedUI.ToString(), compliance.NotificationID);
            }
        }

        /// <summary>
        /// Save New - Incident Report / D.O.L Report
        /// </summary>
        /// <param name="compliance">Compliance of Report</param>
        /// <returns></returns>
        async Task SaveNewIncidentReportIOS(Compliance compliance)
        {
            // Unlike the update path, no local fields are copied onto the saved report before it
            // is cached.
            Compliance savedReport = await _incidentReportFormService.SaveReport(compliance);
            // Same success test as the update path: a non-null result with a nonzero ComplianceID.
            if (savedReport != null && savedReport.ComplianceID != 0)
            {
                savedReport.NotificationID = compliance.NotificationID;
                savedReport.UploadStatus = IncidentReporUploadStatus.Success;
                savedReport.LocalReferenceComplianceID = compliance.ComplianceID;
                await CachedData.Instance.CachedIncidentReport.AddOrUpdateIncidentReport(savedReport);
                _pushNotificationService.CreateNotification("Incident report", string.Format(Constants.PUSH_NOTIFICATION_IR_SUCCESS, compliance.Title), compliance.NotificationID);
                MessagingCenter.Send<object, Compliance>(this, Constants.MessagingCenterKey.IncidentReportSuccessUI.ToString(), savedReport);
            }
            else
            {
                // Reports built from the Digital Occurrence template are marked failed through
                // UpdateStatusDOL, which takes no notification ID; every other template is marked
                // by its ID.
                if (compliance.ComplianceFormTemplateId == UserDefaultsManager.IncidentReport.DigitalOccurenceTemplateId)
                {
                    await CachedData.Instance.CachedIncidentReport.UpdateStatusDOL(IncidentReporUploadStatus.Failed);
                }
                else
                {
                    await CachedData.Instance.CachedIncidentReport.UpdateStatus(compliance.NotificationID, IncidentReporUploadStatus.Failed);
                }
                // The failure notification uses the same notification ID as the pending one.
                _pushNotificationService.CreateNotification("Incident report", string.Format(Constants.PUSH_NOTIFICATION_IR_FAILED, compliance.Title), compliance.NotificationID);
                MessagingCenter.Send<object, int>(this, Constants.MessagingCenterKey.IncidentReportFailedUI.ToString(), compliance.NotificationID);
            }
        }
        #endregion
    }
}
