/*
 * A view model for filling in a compliance form, started either from an already submitted
 * compliance or from a template that is fetched from the service in the background. Saving goes
 * through AddReport. It runs a fixed series of checks against the question view models and the
 * cached GPS position, then hands off to SendNewReport. SendNewReport stamps the _compliance
 * object with status, location, answers and timestamps, then saves it through
 * IncidentReportManager and raises PopNavigationEventHandler. AddReport stores the position in
 * _currentPosition, and SendNewReport reads it from there. The submit and draft commands differ
 * only in the isDraft flag they pass.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using FFImageLoading.Forms;
using Plugin.Geolocator;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace GalbeRio.Views.Common.ComplianceForm.ViewModel
{
    public class AddComplianceViewModel : BaseIncidentReportViewModel
    {
        /// <summary>
        /// Used for an existing submitted compliance: after the base constructor runs, the
        /// compliance is passed to GetIncidentReportDetails.
        /// </summary>
        public AddComplianceViewModel(
               IDialogService iDialogService,
               IIncidentReportFormService incidentReportFormService,
               bool isSubmitted,
               EventHandler viewCellUpdateHeightHandler,
               bool isFromUpdate,
               ComplianceSubmitted complianceSubmitted) : base(iDialogService,
                                                incidentReportFormService,
                                                isSubmitted,
                                                viewCellUpdateHeightHandler,
                                                isFromUpdate)
        {
            GetIncidentReportDetails(complianceSubmitted);
        }

        /// <summary>
        /// Used for a new form built from a template. GetIncidentReportTemplate only starts a
        /// background task, so this constructor finishes before the template has loaded.
        /// </summary>
        public AddComplianceViewModel(
               IDialogService iDialogService,
               IIncidentReportFormService incidentReportFormService,
                bool isSubmitted,
               EventHandler viewCellUpdateHeightHandler,
               bool isFromUpdate,
               ComplianceTemplate complianceTemplate) : base(iDialogService,
                                               incidentReportFormService,
                                               isSubmitted,
                                               viewCellUpdateHeightHandler,
                                               isFromUpdate)
        {
            GetIncidentReportTemplate(complianceTemplate);
        }

        /// <summary>
        /// This loads the template off the UI thread and returns at once. IsBusy is cleared when
        /// the service returns null, on success, and on an exception, which is logged and shown
        /// to the user.
        /// </summary>
        public void GetIncidentReportTemplate(ComplianceTemplate complianceTemplate)
        {
            Task.Run(async () =>
            {
                try
                {
                    // Set before the service call, so the flag holds even when the fetch returns
                    // null or throws.
                    IsDigitalOccurenceLogTemplate = complianceTemplate.ComplianceFormTemplateID == UserDefaultsManager.IncidentReport.DigitalOccurenceTemplateId;
                    LoadingPlaceHolder = Constants.LOADING_DETAILS;
                    IsBusy = true;
                    var details = await _incidentReportFormService.GetComplianceTemplate(complianceTemplate.ComplianceFormTemplateID);
                    if (details == null)
                    {
                        IsBusy = false;
                        return;
                    }
                    details.LocationName = complianceTemplate.LocationName;
                    details.LocationID = complianceTemplate.LocationId;
                    // A zero id from the template means no position and is stored as null. For
                    // example, PositionId 0 becomes null and 5 stays 5.
                    details.PositionID = complianceTemplate.PositionId == 0 ? default(int?) : complianceTemplate.PositionId;
                    // Null names are stored as empty strings rather than null.
                    details.PositionName = complianceTemplate.PositionName ?? string.Empty;
                    details.PatrolSiteId = complianceTemplate.PatrolSiteId == 0 ? default(int?) : complianceTemplate.PatrolSiteId;
                    details.PatrolSiteName = complianceTemplate.PatrolSiteName ?? string.Empty;
                    // Runs after the overrides above, so the inserted details carry the template's
                    // location, position and patrol site.
                    InsertDetails(details);
                    IsBusy = false;
                }
                catch (Exception ex)
                {
                    IsBusy = false;
                    Crashes.TrackError(ex);
                    // The alert is marshalled to the main thread because this catch block runs on
                    // a thread-pool thread.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _dialogService.ShowFailedDisplayAlertView(false);
                    });
                }
            });
        }

        public void AddReport(bool isDraft)
        {
            // The required-field check applies only to submits, so a draft can be saved with
            // required questions unanswered.
            bool hasRequiredFieldCheck = false;
            if (!isDraft)
            {
                hasRequiredFieldCheck = true;
            }

            // The checks run in order and the first one that fails shows its message and stops.
            // For example, if a question is still loading and an attachment has also failed, only
            // the loading-questions message appears.
            if (HasLoadingOrFailedQuestion(QuestionViewModels))
            {
                Device.BeginInvokeOnMainThread(async () => {
                    await _dialogService.ShowFailedDisplayAlertView(GalbeRio.Common.Constants.INCIDENT_REPORT_LOADING_QUESTIONS,false);
                });
                return;
            }

            if (HasLoadingAnswer(QuestionViewModels))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _dialogService.ShowFailedDisplayAlertView(GalbeRio.Common.Constants.INCIDENT_REPORT_ATTACHMENT_STILL_UPLOADING_MESSAGE,false);

                });
                return;
            }

            if (HasFailedAnswer(QuestionViewModels))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _dialogService.ShowFailedDisplayAlertView(GalbeRio.Common.Constants.INCIDENT_REPORT_ATTACHMENT_FAILED_UPLOAD_MESSAGE, false);

                });
                return;
            }

            if (hasRequiredFieldCheck && !HasAnsweredAllRequiredFields(QuestionViewModels))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.LOADING_INCIDENT_REQUIRED_FIELDS, Constants.ALERTVIEW_OK, false);

                });
                return;
            }

            // The position comes from the cache and is not requested here. If it is null, the user
            // is told to wait and nothing is saved, so the save has to be triggered again.
            _currentPosition = CachedData.Instance.MobilePositionGPS;
            if (_currentPosition == null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _dialogService.ShowFailedDisplayAlertView(GalbeRio.Common.Constants.ALERTVIEW_WAITING_GPS_RETURN_MESSAGE, false);
                });
            }
            else
            {
                // SendNewReport reads _currentPosition as set just above. Calling it directly
                // skips every check here and uses whatever position was last stored.
                SendNewReport(isDraft);
            }
        }

        public void SendNewReport(bool isDraft)
        {
            try
            {
                // Without internet access, an alert is shown and the method returns before
                // _compliance is changed or saved.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    _dialogService.ShowNoInternetExceptionAlertView();
                    return;
                }

                _compliance.ModifiedDate = null;
                _compliance.Status = isDraft ? DRAFT_TAG : SUBMIT_TAG;
                // The coordinates are converted to decimal, and the accuracy is truncated to an
                // int, so 12.8 becomes 12.
                _compliance.Longitude = (decimal)_currentPosition.Longitude;
                _compliance.Latitude = (decimal)_currentPosition.Latitude;
                _compliance.GeoStampAccuracy = (int)_currentPosition.Accuracy;
                _compliance.IsDraft = isDraft;
                _compliance.Questions = ConvertQuestionViewModelToQuestion();
                // Every save starts as Pending, whether it is a draft or a submit.
                _compliance.UploadStatus = IncidentReporUploadStatus.Pending;
                _compliance.ApplicationBuildNumber = App.BuildNumber();
                // A single clock reading feeds both dates. Fractional seconds are dropped and the
                // kind is Unspecified, so 14:05:09.734 is stored as 14:05:09. Drafts get a null
                // SubmittedDate.
                DateTime dateCreated = DateTime.Now;
                _compliance.SubmittedDate = _compliance.IsDraft ? (DateTime?)null : new DateTime(dateCreated.Year, dateCreated.Month, dateCreated.Day, dateCreated.Hour, dateCreated.Minute, dateCreated.Second, DateTimeKind.Unspecified);
                _compliance.DateCreated = new DateTime(dateCreated.Year, dateCreated.Month, dateCreated.Day, dateCreated.Hour, dateCreated.Minute, dateCreated.Second, DateTimeKind.Unspecified);

                // An id is assigned only when none is set yet, so a compliance that already has
                // one keeps it.
                if (_compliance.NotificationID == 0)
                {
                    _compliance.NotificationID = App.ProvideNotificationId();
                }


                // The submitted type is Add even when isDraft is true. The difference between a
                // draft and a submit is carried by Status, IsDraft and SubmittedDate.
                _compliance.ComplianceSubmittedType = ComplianceSubmittedType.Add;
                IncidentReportManager.GetInstance().SaveReport(_compliance);
                // Navigation is popped only after SaveReport returns. If the save throws, the
                // catch block runs and the page stays open.
                PopNavigationEventHandler?.Invoke(null, true);
            }
            catch (Exception ex)
            {
                // The analytics properties record the method name, the position (or a fixed text
                // when it is null) and the template id.
                var properties = new Dictionary<string, string>
                {
                    { Constants.ANALYTICS_METHOD_KEY, nameof(AddComplianceViewModel)+'.'+nameof(SendNewReport)},
                    { Constants.ANALYTIC_INCIDENT_REPORT_LOCATION, _currentPosition==null? "Empty CurrentPosition" : string.Format("Longitude :{0}, Latitude :{1}", _currentPosition.Longitude, _currentPosition.Latitude) },
                    { Constants.ANALYTIC_INCIDENT_REPORT_COMPLIANCE_TEMPLATE, _compliance.ComplianceFormTemplateId.ToString()},
                };
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _dialogService.ShowFailedDisplayAlertView(false);
                });
                // The same properties are sent both to the action log and to the crash report.
                ActionLogUtility.Instance.AddActionLog("IncidentReportSendNewReportException", properties);
                Crashes.TrackError(ex, properties);
            }
        }

        /// <summary>
        /// A new Command is created each time this property is read. The command parameter is
        /// ignored.
        /// </summary>
        public ICommand AddReportSubmitCommand => new Command((item) =>
        {
            AddReport(false);
        });

        public ICommand AddReportDraftCommand => new Command((item) =>
        {
            AddReport(true);

        });
    }
}
