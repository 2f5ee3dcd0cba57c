/*
 * View model for filling in and submitting a digital occurrence report, built either from a
 * template for a new report or from a submitted report that is being sent again. Both constructors
 * pass the services and flags to BaseIncidentReportViewModel, which holds the shared state used
 * here: _compliance, _currentPosition, the question view models and the busy flags. AddReport runs
 * the checks in a set order and returns after the first alert, and only a report that passes them
 * all reaches SendNewReport. SendNewReport stamps the compliance and saves it through
 * IncidentReportManager, then raises PopNavigationEventHandler so that the page can close.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Interfaces;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.CustomControls.Control;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;
using GalbeRio.Views.Common.ComplianceForm.ViewModel;
using Plugin.Geolocator.Abstractions;

namespace GalbeRio.Views.Common.DailyOccurenceLog.ViewModel
{
    public class AddDigitalOccurrenceViewModel : BaseIncidentReportViewModel
    {
        public AddDigitalOccurrenceViewModel(IDialogService iDialogService,
                                             IIncidentReportFormService incidentReportFormService,
                                             bool isSubmitted,
                                             EventHandler viewCellUpdateHeightHandler,
                                             bool isFromUpdate,
                                             ComplianceTemplate complianceTemplate)
        : base(iDialogService, incidentReportFormService, isSubmitted, viewCellUpdateHeightHandler, isFromUpdate)
        {
            // The template load starts in the background, so the constructor returns before the
            // questions are ready.
            GetIncidentReportTemplate(complianceTemplate);
        }

        public AddDigitalOccurrenceViewModel(IDialogService iDialogService,
                                             IIncidentReportFormService incidentReportFormService,
                                             bool isSubmitted,
                                             EventHandler viewCellUpdateHeightHandler,
                                             bool isFromUpdate,
                                             ComplianceSubmitted complianceSubmitted)
        : base(iDialogService, incidentReportFormService, isSubmitted, viewCellUpdateHeightHandler, isFromUpdate)
        {
            // Used when a failed report is sent again; its details come from the submitted report,
            // not from a template.
            GetIncidentReportDetails(complianceSubmitted);
        }

        public void GetIncidentReportTemplate(ComplianceTemplate complianceTemplate)
        {
            // Runs off the UI thread; a failed load clears the busy state, shows an alert and is
            // logged.
            Task.Run(async () =>
            {
                try
                {
                    // Records whether this template is the one configured as the digital
                    // occurrence template.
                    IsDigitalOccurenceLogTemplate = complianceTemplate.ComplianceFormTemplateID == UserDefaultsManager.IncidentReport.DigitalOccurenceTemplateId;

                    LoadingPlaceHolder = Constants.LOADING_DETAILS;

                    IsBusy = true;

                    Compliance compliance = await _incidentReportFormService.GetComplianceTemplate(complianceTemplate.ComplianceFormTemplateID);

                    // If the service returns null, this clears IsBusy and exits early.
                    if (compliance == null)
                    {
                        IsBusy = false;
                        return;
                    }

                    compliance.LocationName = complianceTemplate.LocationName;
                    compliance.LocationID = complianceTemplate.LocationId;
                    // An id of 0 means no position, and it is stored as null; the same rule
                    // applies to patrol sites below. Missing names become empty strings.
                    compliance.PositionID = complianceTemplate.PositionId == 0 ? (int?)default : complianceTemplate.PositionId;
                    compliance.PositionName = complianceTemplate.PositionName ?? string.Empty;
                    compliance.PatrolSiteId = complianceTemplate.PatrolSiteId == 0 ? (int?)null : complianceTemplate.PatrolSiteId;
                    compliance.PatrolSiteName = complianceTemplate.PatrolSiteName ?? string.Empty;

                    // The compliance, now carrying location, position and patrol site, is handed
                    // to InsertDetails.
                    InsertDetails(compliance);

                    IsBusy = false;
                }
                catch (Exception ex)
                {
                    IsBusy = false;

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _dialogService.ShowFailedDisplayAlertView(false);
                    });

                    var properties = new Dictionary<string, string>{
                    { Constants.ANALYTICS_METHOD_KEY,"AddDigitalOccurrenceViewModel.GetIncidentReportTemplate"}
                    };

                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, properties);
                }
            });
        }

        public void AddReport()
        {
            bool shouldProceed = true;
            // The checks run in order: questions still loading or failed, then attachments still
            // uploading, then failed attachments, then required answers, then GPS. Each one that
            // fails shows its own alert and stops the submit.
            if (HasLoadingOrFailedQuestion(QuestionViewModels))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _dialogService.ShowFailedDisplayAlertView(Constants.INCIDENT_REPORT_LOADING_QUESTIONS, false);
                });
                return;
            }
            else if (HasLoadingAnswer(QuestionViewModels))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _dialogService.ShowFailedDisplayAlertView(Constants.INCIDENT_REPORT_ATTACHMENT_STILL_UPLOADING_MESSAGE, false);
                });
                return;
            }
            else if (HasFailedAnswer(QuestionViewModels))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _dialogService.ShowFailedDisplayAlertView(Constants.INCIDENT_REPORT_ATTACHMENT_FAILED_UPLOAD_MESSAGE, false);
                });
                return;
            }

            if (shouldProceed && !HasAnsweredAllRequiredFields(QuestionViewModels))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.LOADING_INCIDENT_REQUIRED_FIELDS,
                      Constants.ALERTVIEW_OK, false);
                });
                return;
            }

            // The position comes from the app-wide GPS cache; null means no fix has arrived yet,
            // so the user is asked to wait rather than the report being sent without coordinates.
            _currentPosition = CachedData.Instance.MobilePositionGPS;

            if (_currentPosition == null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_WAITING_GPS_RETURN_MESSAGE, false);
                });
                return;

            }

            SendNewReport();


        }

        public void SendNewReport()
        {
            try
            {
                _compliance.ModifiedDate = null;
                _compliance.Status = SUBMIT_TAG;
                // The position's coordinates are converted to decimal, and accuracy is truncated
                // to int, so 12.9 m is stored as 12.
                _compliance.Longitude = (decimal)_currentPosition.Longitude;
                _compliance.Latitude = (decimal)_currentPosition.Latitude;
                _compliance.GeoStampAccuracy = (int)_currentPosition.Accuracy;
                _compliance.IsDraft = false;
                _compliance.Questions = ConvertQuestionViewModelToQuestion();
                // Marked Pending and saved to the manager rather than sent from here.
                _compliance.UploadStatus = IncidentReporUploadStatus.Pending;
                _compliance.ApplicationBuildNumber = App.BuildNumber();

                var date = DateTime.Now;
                // IsDraft was set to false just above, so SubmittedDate always gets the time here.
                // Both dates are cut to whole seconds with no time zone kind, so 14:05:33.870 is
                // stored as 14:05:33.
                _compliance.SubmittedDate = !_compliance.IsDraft ? new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second, DateTimeKind.Unspecified) : default(DateTime?);
                _compliance.DateCreated = (new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second, DateTimeKind.Unspecified));

                // A report that already has a notification id keeps it; only reports with id 0 get
                // a new one.
                if (_compliance.NotificationID == 0)
                {
                    _compliance.NotificationID = App.ProvideNotificationId();
                }

                _compliance.ComplianceSubmittedType = ComplianceSubmittedType.Add;

                IncidentReportManager.GetInstance().SaveReport(_compliance);

                // Signals the page to close once the report has been saved.
                PopNavigationEventHandler?.Invoke(null, true);
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _dialogService.ShowFailedDisplayAlertView(false);
                });

                // The failure log records the position, or a note that it was missing, along with
                // the template id.
                var properties = new Dictionary<string, string>{
                { Constants.ANALYTICS_METHOD_KEY,"AddDigitalOccurrenceViewModel.SendNewReport"},
                { Constants.ANALYTIC_INCIDENT_REPORT_LOCATION, _currentPosition == null ? "Empty CurrentPosition" : $"Longitude :{_currentPosition.Longitude}, Latitude :{_currentPosition.Latitude}"},
                { Constants.ANALYTIC_INCIDENT_REPORT_COMPLIANCE_TEMPLATE, _compliance.ComplianceFormTemplateId.ToString()}
                };

                ActionLogUtility.Instance.AddActionLog("IncidentReportDOLSendNewReportException", properties);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, properties);
            }
        }

        public ICommand AddReportSubmitCommand
        {
            get
            {
                // A new command is built on each read, and its parameter is ignored.
                return new Command((item) =>
                {
                    AddReport();
                });
            }
        }
    }
}
