/*
 * Edits an existing compliance report: it loads the report's details through the base view model,
 * checks the question cells, and writes the report back as a draft or a submission. UpdateReport
 * runs the checks in a fixed order and only then calls SendUpdatedReport, which fills in status,
 * answers and timestamps on the shared _compliance object and hands it to IncidentReportManager.
 * With manager access it also wraps an IRManagerItem whose approve and show-to-customer updates
 * clear their own busy flags when finished. It can also fetch the report as a PDF stream.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Helpers;
using static GalbeRio.Common.Constants;


namespace GalbeRio.Views.Common.ComplianceForm.ViewModel
{
    public class UpdateComplianceViewModel : BaseIncidentReportViewModel
    {
        private ManagerIncidentReportItemViewModel _irManagerItem;
        public ManagerIncidentReportItemViewModel IRManagerItem
        {
            get { return _irManagerItem; }
            set
            {
                _irManagerItem = value;
                OnPropertyChanged("IRManagerItem");
            }
        }

        ReportType reportType;
        private bool _isManagerAccess;
        public bool IsManagerAccess
        {
            get { return _isManagerAccess; }
            set 
            {
                _isManagerAccess = value;
                OnPropertyChanged("IsManagerAccess");
            }
        }

        /// <summary>
        /// Manager-access constructor: sets IsManagerAccess and keeps the given report type and
        /// manager item, which the approve and show-to-customer commands use.
        /// </summary>
        public UpdateComplianceViewModel(IDialogService iDialogService, IIncidentReportFormService incidentReportFormService, bool isEditable, EventHandler viewCellUpdateHeightHandler, ComplianceSubmitted complianceSubmitted, ManagerIncidentReportItemViewModel irViewModel, ReportType reportType) : base(iDialogService, incidentReportFormService, isEditable, viewCellUpdateHeightHandler, true)
        {
            GetIncidentReportDetails(complianceSubmitted);
            this.reportType = reportType;
            IsManagerAccess = true;
            IRManagerItem = irViewModel;
        }

        /// <summary>
        /// Non-manager constructor: the report type is All, IsManagerAccess stays false and
        /// IRManagerItem is not set.
        /// </summary>
        public UpdateComplianceViewModel(IDialogService iDialogService, IIncidentReportFormService incidentReportFormService, bool isEditable, EventHandler viewCellUpdateHeightHandler, ComplianceSubmitted complianceSubmitted) : base(iDialogService, incidentReportFormService, isEditable, viewCellUpdateHeightHandler, true)
        {
            GetIncidentReportDetails(complianceSubmitted);
            reportType = ReportType.All;
        }

        /// <summary>
        /// The first failing check shows its alert on the main thread and stops the save, in this
        /// order: questions loading or failed, attachments still uploading, attachments failed,
        /// then, only for a non-draft, unanswered required fields. A draft can therefore be saved
        /// with required fields empty, but not with pending or failed attachments.
        /// </summary>
        public void UpdateReport(bool isDraft)
        {
            var containsRequired = false;

            //Check for Loading or Failed Question
            if (HasLoadingOrFailedQuestion(QuestionViewModels))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _dialogService.ShowFailedDisplayAlertView(INCIDENT_REPORT_LOADING_QUESTIONS, false);
                });

                return;
            }

            //Check for Loading Answer
            if (HasLoadingAnswer(QuestionViewModels))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _dialogService.ShowFailedDisplayAlertView(INCIDENT_REPORT_ATTACHMENT_STILL_UPLOADING_MESSAGE, false);

                });

                return;
            }

            //Check for Failed Answer
            if (HasFailedAnswer(QuestionViewModels))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _dialogService.ShowFailedDisplayAlertView(INCIDENT_REPORT_ATTACHMENT_FAILED_UPLOAD_MESSAGE, false);
                });

                return;
            }

            if (!isDraft)
                containsRequired = true;

            if (containsRequired && !HasAnsweredAllRequiredFields(QuestionViewModels))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _dialogService.ShowFailedDisplayAlertView(LOADING_INCIDENT_REQUIRED_FIELDS, false);

                });

                return;
            }

            SendUpdatedReport(isDraft);
        }

        public void SendUpdatedReport(bool isDraft)
        {
            try
            {
                LoadingPlaceHolder = LOADING_SAVE;

                _compliance.Status = (isDraft == true) ? DRAFT_TAG : SUBMIT_TAG;
                _compliance.Questions = ConvertQuestionViewModelToQuestion();
                // Every save is marked pending so it goes to the later upload pass, even if the
                // report was uploaded before.
                _compliance.UploadStatus = IncidentReporUploadStatus.Pending;
                _compliance.ApplicationBuildNumber = App.BuildNumber();
                _compliance.ComplianceSubmittedType = ComplianceSubmittedType.Update;
                _compliance.ModifiedBy = UserDefaultsManager.CurrentUserEmployeeId;


                // Each timestamp is rebuilt from its parts to drop the fraction of a second, so
                // 14:05:09.873 becomes 14:05:09. SubmittedDate is null when the compliance reports
                // IsDraft, and DateCreated is also reset to the save time.
                DateTime currentDate = DateTime.Now;
                _compliance.SubmittedDate = (!_compliance.IsDraft) ? new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, currentDate.Hour, currentDate.Minute, currentDate.Second) : (DateTime?)null;
                _compliance.ModifiedDate = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, currentDate.Hour, currentDate.Minute, currentDate.Second);
                _compliance.DateCreated = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, currentDate.Hour, currentDate.Minute, currentDate.Second);

                // An existing notification id is kept; a new one is requested only when the id is
                // zero.
                if (_compliance.NotificationID == 0)
                {
                    _compliance.NotificationID = App.ProvideNotificationId();
                }

                _compliance.IsManagerAccessedReport = IsManagerAccess;

                IncidentReportManager.GetInstance().UpdateReport(
                    _compliance, UserDefaultsManager.IsCustomerAccount, reportType);

                // The page is popped only after the report has been handed to the manager; on an
                // exception the error is tracked instead and the page stays open.
                PopNavigationEventHandler?.Invoke(null, true);
            }
            catch (Exception exe)
            {
                var data = new Dictionary<string, string>();
                data.Add(ANALYTICS_METHOD_KEY, "AddComplianceViewModel.SendUpdatedReport");
                data.Add(ANALYTIC_INCIDENT_REPORT_COMPLIANCE_TEMPLATE, _compliance.ComplianceFormTemplateId.ToString());
                Crashes.TrackError(exe, data);
            }
        }

        /// <summary>
        /// Returns the service's PDF stream, or null when the call throws; IsBusy is cleared in the
        /// finally block on both paths.
        /// </summary>
        public async Task<System.IO.Stream> GetCompliancePDF(int complianceID)
        {
            System.IO.Stream stream = null;
            try
            {
                LoadingPlaceHolder = INCIDENT_REPORT_CREATE_PDF_LOADING;
                IsBusy = true;
                return await _incidentReportFormService.GetCompliancePDF(complianceID);
            }
            catch (Exception e)
            {
                var data = new Dictionary<string, string>();
                data.Add(ANALYTICS_METHOD_KEY, "UpdateComplianceViewModel.GetCompliancePDF");
                data.Add(ANALYTIC_INCIDENT_REPORT_PDF, complianceID.ToString());
                Crashes.TrackError(e, data);
            }
            finally
            {
                IsBusy = false;
            }
            return stream;
        }

        /// <summary>
        /// Errors from the manager item, API validation errors included, are swallowed, and the
        /// finally block clears IsBusyIsApproved so the busy indicator stops either way.
        /// </summary>
        async Task UpdateApproveStatus()
        {
            try
            {
                await _irManagerItem.UpdateApproveStatus();
            }
            catch(ApiValidationException) 
            { 
            }
            catch(Exception) 
            { 
            }
            finally
            {
                IRManagerItem.IsBusyIsApproved = false;
            }
        }

        /// <summary>
        /// Same pattern as UpdateApproveStatus, clearing IsBusyShowToCustomer at the end.
        /// </summary>
        async Task UpdateShowToCustomer()
        {
            try
            {
                await _irManagerItem.UpdateShowToCustomerStatus();
            }
            catch (ApiValidationException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                IRManagerItem.IsBusyShowToCustomer = false;
            }
        }

        /// <summary>
        /// Each get builds a new Command; submitting enforces required fields, while the draft
        /// command below does not.
        /// </summary>
        public ICommand UpdateReportSubmitCommand
        {
            get
            {
                return new Command((object item) =>
                {
                    UpdateReport(false);

                });
            }
        }

        public ICommand UpdateReportDraftCommand
        {
            get
            {
                return new Command((object item) =>
                {
                    UpdateReport(true); 

                });
            }
        }

        /// <summary>
        /// The async lambda becomes an async void action inside Command, so nothing awaits it; the
        /// exceptions are already caught in UpdateApproveStatus and UpdateShowToCustomer.
        /// </summary>
        public ICommand UpdateApproveStatusCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await UpdateApproveStatus();

                });
            }
        }

        public ICommand UpdateShowToCustomerCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await UpdateShowToCustomer();

                });
            }
        }
    }
}
