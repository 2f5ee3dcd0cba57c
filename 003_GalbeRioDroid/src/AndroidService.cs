/*
 * Runs incident report uploads as an Android started service. OnStartCommand reads the intent
 * extras and takes one of two paths. It either shows a failed notification for a given
 * notification ID, or it loads the cached report, marks it PROCESSING and hands it to the
 * new-report or update-report path. Each path puts the service in the foreground with a progress
 * notification, calls the report form service, then records SUCCESS or FAILED in the cached report
 * store, posts a result notification and broadcasts through MessagingCenter. CheckExistingUploads
 * leaves foreground mode once no cached incident report is still PROCESSING.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Client.Services;
using GalbeRio.Common;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Droid.Helpers;
using GalbeRio.Helpers;

namespace GalbeRio.Droid
{
    /// <summary>
    /// Exported = false means only this app can start the service; the DataSync foreground type
    /// declared here matches the type passed to StartForeground on API 34 and above.
    /// </summary>
    [Service(Exported = false, Enabled = true, Name = "com.elbelix.guardhouse.AndroidService", ForegroundServiceType = Android.Content.PM.ForegroundService.DataSync)]
    public class AndroidService : Service
    {
        /// <summary>
        /// Notification ID of the foreground progress notification; the new-report and
        /// update-report paths both use it, so a second upload replaces the progress notification
        /// of the first.
        /// </summary>
        private const int SERVICE_ID = 10000;

        /// <summary>
        /// Set in OnStartCommand just before StartCommandForUpdateReport or
        /// StartCommandForNewReport runs, since both read it without a null check.
        /// </summary>
        IncidentReportFormService _service;
        private const string _pushNotifTitle = "Incident report";
        /// <summary>
        /// Intent extra keys; whatever starts this service must put its values under these exact
        /// names.
        /// </summary>
        private const string NOTIFICATIONID_KEY = "notificationID";
        private const string HAS_PROGRESS_TO_FAILED_KEY = "updateProgressToFailed";
        private const string INCIDENT_REPORT_TITLE_KEY = "complianceTitle";
        private const string IS_UPDATE_KEY = "isUpdate";
        private const string IS_CUSTOMER_KEY = "isCustomer";

        #region IBinder implementation

        /// <summary>
        /// Returning null makes the service start-only: clients cannot bind to it and must go
        /// through OnStartCommand.
        /// </summary>
        public override Android.OS.IBinder OnBind(Intent intent)
        {
            return null;
        }

        #endregion

        #region Started

        /// <summary>
        /// Schedules the upload on a thread-pool task that is not awaited and returns at once, so
        /// the main thread is not blocked by the network call.
        /// </summary>
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            try
            {
                // A missing extra gives 0, which is then used as the key into the cached reports.
                var notificationID = intent.GetIntExtra(NOTIFICATIONID_KEY, 0);
                var updateProgressToFailed = intent.GetBooleanExtra(HAS_PROGRESS_TO_FAILED_KEY, false);

                var task = System.Threading.Tasks.Task.Run(async () =>
                {
                    // When this flag is set only a failed notification is shown; no report is
                    // loaded and no upload runs.
                    if (updateProgressToFailed)
                    {
                        var complianceTitle = intent.GetStringExtra(INCIDENT_REPORT_TITLE_KEY);
                        await SetProgessToFailed(complianceTitle, notificationID);
                    }
                    else 
                    {
                        var isUpdateReport = intent.GetBooleanExtra(IS_UPDATE_KEY, false);
                        var isCustomer = intent.GetBooleanExtra(IS_CUSTOMER_KEY, false);

                        // If no cached report matches the notification ID, the task ends with no
                        // status change and no notification.
                        var compliance = await CachedData.Instance.CachedIncidentReport.ReportsOrDOL(notificationID, ReportType.IncidentReport);
                        if (compliance == null)
                            return;

                        _service = new IncidentReportFormService();

                        // Digital occurrence reports are recognised by template ID and have their
                        // status set through the DOL method, which takes no notification ID.
                        var isDigitalOccurence = compliance.ComplianceFormTemplateId == UserDefaultsManager.IncidentReport.DigitalOccurenceTemplateId;

                        if (isDigitalOccurence)
                            await CachedData.Instance.CachedIncidentReport.UpdateStatusDOL(IncidentReporUploadStatus.PROCESSING);
                        else
                            await CachedData.Instance.CachedIncidentReport.UpdateStatus(notificationID, IncidentReporUploadStatus.PROCESSING);

                        if (isUpdateReport)
                            await StartCommandForUpdateReport(compliance, isCustomer);
                        else
                            await StartCommandForNewReport(compliance);
                    }

                });
            }
            catch (System.Exception)
            {
            }

            // Sticky asks Android to recreate the service if the process is killed while it is
            // started.
            return StartCommandResult.Sticky;
        }

        /// <summary>
        /// An API result counts as success only when it is non-null and has a non-zero
        /// ComplianceID. Anything else is logged and treated as failed, and then the foreground
        /// state is checked.
        /// </summary>
        private async System.Threading.Tasks.Task StartCommandForUpdateReport(Compliance compliance, bool isCustomer)
        {
            try
            {
             
                // API 33 and below use the two-argument StartForeground; 34 and above pass the
                // DataSync type that matches the manifest attribute.
                if ((int)Build.VERSION.SdkInt <= 33)
                {
                    StartForeground(SERVICE_ID, IncidentReportNotificationUtil.ProgressNotification(_pushNotifTitle, string.Format(Constants.PUSH_NOTIFICATION_IR_PENDING_UPDATE, compliance.Title)).Build());
                }
                else
                {
                    //Startforeground Android Version 34 requires FService Type for Data sync like this
                    StartForeground(SERVICE_ID, IncidentReportNotificationUtil.ProgressNotification(_pushNotifTitle, string.Format(Constants.PUSH_NOTIFICATION_IR_PENDING_UPDATE, compliance.Title)).Build(),Android.Content.PM.ForegroundService.DataSync);
                }
                

                var report = await _service.UpdateReport(compliance, isCustomer);

                //If Api Success
                if (report != null && report.ComplianceID != 0)
                {
                    // Copies the local notification ID and local compliance ID onto the server
                    // result, so the cache update and the success notification refer to the same
                    // local record.
                    report.NotificationID = compliance.NotificationID;
                    report.LocalReferenceComplianceID = compliance.ComplianceID;

                    await ProcessSuccessReport(report, string.Format(Constants.PUSH_NOTIFICATION_IR_UPDATE_SUCCESS, compliance.Title));
                }
                else
                {
                   
                    // Missing nullable IDs are logged as "0" so every action log entry has the
                    // same keys.
                    var properties = new Dictionary<string, string>
                        {
                            { "SiteId", compliance.PositionID.HasValue ? compliance.PositionID.ToString() : "0"},
                            { "PatrolSiteId", compliance.PatrolSiteId.HasValue ? compliance.PatrolSiteId.Value.ToString() : "0"},
                            { "ComplianceFormTemplateId", compliance.ComplianceFormTemplateId.HasValue ? compliance.ComplianceFormTemplateId.Value.ToString() : "0"},
                            { "IsDraft", compliance.IsDraft.ToString() }
                        };
                    await ActionLogUtility.Instance.AddActionLogAsync("AndroidStartCommandForUpdateReportApiFailed", properties);
                    

                    await ProcessFailedReport(compliance, string.Format(Constants.PUSH_NOTIFICATION_IR_UPDATE_FAILED, compliance.Title));
                }
                // Runs after both success and API failure so foreground mode ends once nothing is
                // still PROCESSING.
                await CheckExistingUploads();
            }
            catch (NoInternetException)
            {
                // No internet: posts a failed notification under the report's own notification ID,
                // marks the report FAILED, then SetProgessToFailed posts its failed notification
                // and checks remaining uploads.
                PushNotificationBase.Create(IncidentReportNotificationUtil.FailedNotification(Constants.PUSH_NOTIFICATION_IR_NO_INTERNET, string.Format(Constants.PUSH_NOTIFICATION_IR_UPDATE_FAILED, compliance.Title), Constants.MessagingCenterKey.UpdateStatusNotificationFailed, compliance.NotificationID.ToString()), compliance.NotificationID);

                await ProcessFailedReport(compliance, string.Format(Constants.PUSH_NOTIFICATION_IR_UPDATE_FAILED, compliance.Title));
                await SetProgessToFailed(compliance.Title, compliance.NotificationID);
            }
            catch (Exception ex)
            {
                
                // Any other exception is written to the action log with its message, the report is
                // marked failed and the error is sent to crash reporting.
                var properties = new Dictionary<string, string>
                        {
                            { "SiteId", compliance.PositionID.HasValue ? compliance.PositionID.ToString() : "0"},
                            { "PatrolSiteId", compliance.PatrolSiteId.HasValue ? compliance.PatrolSiteId.Value.ToString() : "0"},
                            { "ComplianceFormTemplateId", compliance.ComplianceFormTemplateId.HasValue ? compliance.ComplianceFormTemplateId.Value.ToString() : "0"},
                            { "IsDraft", compliance.IsDraft.ToString() },
                            { "ExMessage", ex.Message}
                        };
                await ActionLogUtility.Instance.AddActionLogAsync("AndroidStartCommandForUpdateReportException", properties);
              

                PushNotificationBase.Create(IncidentReportNotificationUtil.FailedNotification(Constants.PUSH_NOTIFICATION_IR_NO_INTERNET, string.Format(Constants.PUSH_NOTIFICATION_IR_UPDATE_FAILED, compliance.Title), Constants.MessagingCenterKey.UpdateStatusNotificationFailed, compliance.NotificationID.ToString()), compliance.NotificationID);

                await ProcessFailedReport(compliance, string.Format(Constants.PUSH_NOTIFICATION_IR_UPDATE_FAILED, "TEST UPDATE"));
                await SetProgessToFailed(compliance.Title, compliance.NotificationID);

                var propertiesEx = new Dictionary<string, string>();
                propertiesEx.Add("Method", "AndroidService.StartCommandForUpdateReport");
                Crashes.TrackError(ex, propertiesEx);
            }

        }
        /// <summary>
        /// Same flow as StartCommandForUpdateReport, but calls SaveReport and uses the new-report
        /// pending, success and failed messages.
        /// </summary>
        private async System.Threading.Tasks.Task StartCommandForNewReport(Compliance compliance)
        {
            try
            {
                
                if ((int)Build.VERSION.SdkInt <= 33)
                {
                    StartForeground(SERVICE_ID, IncidentReportNotificationUtil.ProgressNotification(_pushNotifTitle, string.Format(Constants.PUSH_NOTIFICATION_IR_PENDING, compliance.Title)).Build());
                }
                else
                {
                    //Startforeground Android Version 34 requires FService Type for Data sync like this
                    StartForeground(SERVICE_ID, IncidentReportNotificationUtil.ProgressNotification(_pushNotifTitle, string.Format(Constants.PUSH_NOTIFICATION_IR_PENDING, compliance.Title)).Build(),Android.Content.PM.ForegroundService.DataSync);
                }
                
                // A result that is null or has ComplianceID 0 takes the API-failed branch below.
                var report = await _service.SaveReport(compliance);

                //If Api Success
                if (report != null && report.ComplianceID != 0)
                {
                    report.NotificationID = compliance.NotificationID;
                    report.LocalReferenceComplianceID = compliance.ComplianceID;
                    

                    await ProcessSuccessReport(report, string.Format(Constants.PUSH_NOTIFICATION_IR_SUCCESS, compliance.Title));
                }
                else
                {                    
                    var properties = new Dictionary<string, string>
                        {
                            { "SiteId", compliance.PositionID.HasValue ? compliance.PositionID.ToString() : "0"},
                            { "PatrolSiteId", compliance.PatrolSiteId.HasValue ? compliance.PatrolSiteId.Value.ToString() : "0"},
                            { "ComplianceFormTemplateId", compliance.ComplianceFormTemplateId.HasValue ? compliance.ComplianceFormTemplateId.Value.ToString() : "0"},
                            { "IsDraft", compliance.IsDraft.ToString() }
                        };
                    await ActionLogUtility.Instance.AddActionLogAsync("AndroidStartCommandForNewReportApiFailed", properties);
                  
                    
                    await ProcessFailedReport(compliance, string.Format(Constants.PUSH_NOTIFICATION_IR_FAILED, compliance.Title));
                }
                await CheckExistingUploads();
            }
            catch (NoInternetException)
            {
                PushNotificationBase.Create(IncidentReportNotificationUtil.FailedNotification(_pushNotifTitle, string.Format(Constants.PUSH_NOTIFICATION_IR_FAILED, compliance.Title), Constants.MessagingCenterKey.UpdateStatusNotificationFailed, compliance.NotificationID.ToString()), compliance.NotificationID);
                await ProcessFailedReport(compliance, string.Format(Constants.PUSH_NOTIFICATION_IR_UPDATE_FAILED, compliance.Title));
                await SetProgessToFailed(compliance.Title, compliance.NotificationID);
            }
            catch (Exception ex)
            {
                
                var properties = new Dictionary<string, string>
                        {
                            { "SiteId", compliance.PositionID.HasValue ? compliance.PositionID.ToString() : "0"},
                            { "PatrolSiteId", compliance.PatrolSiteId.HasValue ? compliance.PatrolSiteId.Value.ToString() : "0"},
                            { "ComplianceFormTemplateId", compliance.ComplianceFormTemplateId.HasValue ? compliance.ComplianceFormTemplateId.Value.ToString() : "0"},
                            { "IsDraft", compliance.IsDraft.ToString() },
                            { "ExMessage", ex.Message}
                        };
                await ActionLogUtility.Instance.AddActionLogAsync("AndroidStartCommandForNewReportException", properties);
               
                PushNotificationBase.Create(IncidentReportNotificationUtil.FailedNotification(Constants.PUSH_NOTIFICATION_IR_NO_INTERNET, string.Format(Constants.PUSH_NOTIFICATION_IR_UPDATE_FAILED, compliance.Title), Constants.MessagingCenterKey.UpdateStatusNotificationFailed, compliance.NotificationID.ToString()), compliance.NotificationID);
                await ProcessFailedReport(compliance, string.Format(Constants.PUSH_NOTIFICATION_IR_UPDATE_FAILED, "TEST NEW"));
                await SetProgessToFailed(compliance.Title, compliance.NotificationID);

                var propertiesEx = new Dictionary<string, string>();
                propertiesEx.Add("Method", "AndroidService.StartCommandForNewReport");
                Crashes.TrackError(ex, properties);
            }
        }

        /// <summary>
        /// Sets SUCCESS and writes the report to the cache before sending the message, so a handler
        /// of the message can already read the updated record. The report object itself is the
        /// message payload.
        /// </summary>
        private async System.Threading.Tasks.Task ProcessSuccessReport(Compliance report, string message)
        {
            report.UploadStatus = IncidentReporUploadStatus.SUCCESS;
            await CachedData.Instance.CachedIncidentReport.AddOrUpdateIncidentReport(report);

            var key = Constants.MessagingCenterKey.UpdateStatusNotificationSuccess;
            // Posts under the report's notification ID, so this result notification replaces any
            // earlier notification for the same report.
            PushNotificationBase.Create(PushNotificationBase.Notification(_pushNotifTitle, message, "fcm_fallback_notification_channel"), report.NotificationID);

            MessagingCenter.Send(this as object, key.ToString(), report);
        }

        /// <summary>
        /// Marks the report FAILED in the cache, using the DOL method for digital occurrence
        /// reports, posts the failure message and broadcasts only the notification ID, not the
        /// report.
        /// </summary>
        private async System.Threading.Tasks.Task ProcessFailedReport(Compliance report, string message)
        {
            var isDigitalOccurence = report.ComplianceFormTemplateId == UserDefaultsManager.IncidentReport.DigitalOccurenceTemplateId;

            if (isDigitalOccurence)
                await CachedData.Instance.CachedIncidentReport.UpdateStatusDOL(IncidentReporUploadStatus.FAILED);
            else
            {
                await CachedData.Instance.CachedIncidentReport.UpdateStatus(report.NotificationID, IncidentReporUploadStatus.FAILED);


                await CachedData.Instance.CachedIncidentReport.UpdateStatus(report.NotificationID, IncidentReporUploadStatus.FAILED);
            }

            var key = Constants.MessagingCenterKey.UpdateStatusFailed;
            PushNotificationBase.Create(PushNotificationBase.Notification(_pushNotifTitle, message, "fcm_fallback_notification_channel"), report.NotificationID);

            MessagingCenter.Send(this as object, key.ToString(), report.NotificationID);

        }

        /// <summary>
        /// Leaves foreground mode and removes its notification in two cases: the cached incident
        /// report list is empty, or none of its reports is PROCESSING. A null list leaves the
        /// foreground state unchanged.
        /// </summary>
        private async System.Threading.Tasks.Task CheckExistingUploads()
        {
            var reports = await CachedData.Instance.CachedIncidentReport.Reports(ReportType.IncidentReport);
            if (reports != null && reports.Count() == 0)
            {
                StopForeground(true);
            }
            // The `is var` pattern always matches and only binds the filtered list. For example,
            // with three cached reports and one still PROCESSING the service stays in the
            // foreground, and once that one changes status it stops.
            if (reports != null && reports.Count() > 0 && reports.Where(c => c.UploadStatus == IncidentReporUploadStatus.PROCESSING).ToList() is var ongoinigUploads)
            {
                if (ongoinigUploads == null || ongoinigUploads.Count == 0)
                {
                    StopForeground(true);
                }
            }
        }

        /// <summary>
        /// Posts a failed notification with the update-failed message under the given notification
        /// ID, then checks whether foreground mode can end. OnStartCommand calls it for the
        /// mark-as-failed intent, and both upload paths call it after an exception.
        /// </summary>
        private async System.Threading.Tasks.Task SetProgessToFailed(string complianceTitle, int notificationId)
        {
            var message = string.Format(Constants.PUSH_NOTIFICATION_IR_UPDATE_FAILED, complianceTitle);
            PushNotificationBase.Create(IncidentReportNotificationUtil.FailedNotification(_pushNotifTitle, message, Constants.MessagingCenterKey.UpdateStatusNotificationFailed, notificationId.ToString()), notificationId);
            await CheckExistingUploads();
        }
        #endregion

    }
}
