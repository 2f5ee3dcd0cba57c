/*
 * View model behind an incident report form. It loads a report from the form service or takes the
 * passed record, copies its header values into bindable properties, and builds one view model per
 * question through IncidentReportViewModelTypeUtility. It wires two events: one passes cell height
 * refresh requests on to the view, and the other copies a question's latest answer into its linked
 * multi-line cell. It also checks that required questions are answered, recursing into number
 * groups and choice sub-questions. Derived classes get helpers that detect answers still uploading
 * or failed. A cancel command asks for confirmation before raising PopNavigationEventHandler.
 */
using Microsoft.AppCenter.Crashes;
using Plugin.Geolocator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Helpers;
using GalbeRio.UtilityClass;
using GalbeRio.ViewModels;
using GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel;

namespace GalbeRio.Views.Common.ComplianceForm.ViewModel
{
    public class BaseIncidentReportViewModel : BaseViewModel
    {
        #region Deligates
        /// <summary>
        /// Raised by question cells when an answer changes; the constructor subscribes
        /// UpdateLinkedQuestion, so the raising question's latest answer reaches the cell linked to
        /// it.
        /// </summary>
        public EventHandler<BaseIncidentReportQuestionViewModel> UpdateLinkedQuestionHandler;
        /// <summary>
        /// Handed to every question view model by InsertDetails; the constructor forwards each
        /// raise to the view's height-update handler.
        /// </summary>
        public EventHandler ForceViewCellUpdateHandler;
        /// <summary>
        /// Raised by CancelReportCommand with false once the user confirms; the subscriber carries
        /// out the navigation.
        /// </summary>
        public EventHandler<bool> PopNavigationEventHandler;
        #endregion

        #region Fields
        internal const string LOADING_SAVE = "Saving Report...";

        internal const string LOADING_REPORT = "Getting Report Details...";

        internal const string DRAFT_TAG = "draft";
        internal const string SUBMIT_TAG = "submit";

        internal Plugin.Geolocator.Abstractions.Position _currentPosition;

        internal readonly IIncidentReportFormService _incidentReportFormService;

        /// <summary>
        /// Holds the report last passed to InsertDetails; its Questions list is what the cell view
        /// models are built from.
        /// </summary>
        internal GalbeRio.Common.Models.ComplianceForm.Compliance _compliance;

        int _notificationID;

        internal readonly GalbeRio.Common.DependencyService.IDialogService _dialogService;

        private List<BaseIncidentReportQuestionViewModel> _questionViewCell = new List<BaseIncidentReportQuestionViewModel>();

        private string _loadingPlaceHolder = GalbeRio.Common.Constants.LOADING_DETAILS;

        /// <summary>
        /// Both ids are copied from the loaded report in InsertDetails and passed to each question
        /// view model; a missing PositionID becomes 0.
        /// </summary>
        internal int _complianceId;
        internal int _positionId;
        /// <summary>
        /// Set from the report's PatrolSiteId in InsertDetails, with null becoming 0, which hides
        /// the patrol site name.
        /// </summary>
        internal int PatrolSiteId;

        #endregion

        #region Properties
        bool _isDigitalOccurenceLogTemplate;
        public bool IsDigitalOccurenceLogTemplate
        {
            get { return _isDigitalOccurenceLogTemplate; }
            set
            {
                _isDigitalOccurenceLogTemplate = value;
                OnPropertyChanged(nameof(IsDigitalOccurenceLogTemplate));
            }
        }

        string _modifiedByName;
        public string ModifiedByName
        {
            set
            {
                _modifiedByName = value;
                OnPropertyChanged(nameof(ModifiedByName));
            }
            get
            {
                return _modifiedByName;
            }
        }

        string _title;
        public string Title
        {
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
            get
            {
                return _title;
            }
        }

        string _siteName = string.Empty;
        public string SiteName
        {
            set
            {
                _siteName = value;
                OnPropertyChanged(nameof(SiteName));
                // Visibility depends on _positionId, not on the name, so InsertDetails raises it
                // again after storing the id, because SiteName is assigned first.
                OnPropertyChanged(nameof(IsSiteNameVisible));

            }
            get
            {
                return _siteName;
            }

        }

        /// <summary>
        /// Computed with no backing field; true only after InsertDetails stores a positive
        /// PositionID.
        /// </summary>
        public bool IsSiteNameVisible
        {
            get
            {
                return _positionId > 0;
            }
        }

        string _patrolSiteName = string.Empty;
        public string PatrolSiteName
        {
            set
            {
                _patrolSiteName = value;
                OnPropertyChanged(nameof(PatrolSiteName));
                OnPropertyChanged(nameof(IsPatrolSiteNameVisible));

            }
            get
            {
                return _patrolSiteName;
            }
        }

        string _complianceReportId = string.Empty;
        public string ComplianceReportId
        {
            set
            {
                _complianceReportId = value;
                OnPropertyChanged(nameof(ComplianceReportId));
            }
            get
            {
                return _complianceReportId;
            }
        }

        /// <summary>
        /// Computed like IsSiteNameVisible, from PatrolSiteId rather than the patrol site name.
        /// </summary>
        public bool IsPatrolSiteNameVisible
        {
            get
            {
                return PatrolSiteId > 0;
            }
        }

        /// <summary>
        /// Notifies only when the whole list is replaced; adding to or removing from the existing
        /// list raises nothing.
        /// </summary>
        public List<BaseIncidentReportQuestionViewModel> QuestionViewModels
        {
            get
            {
                return _questionViewCell;
            }
            set
            {
                _questionViewCell = value;
                OnPropertyChanged(nameof(QuestionViewModels));
            }
        }
        public string LoadingPlaceHolder
        {
            get
            {
                return _loadingPlaceHolder;
            }
            set
            {
                _loadingPlaceHolder = value;
                OnPropertyChanged(nameof(LoadingPlaceHolder));
            }
        }

        bool _isSubmitted;
        /// <summary>
        /// Holds the constructor's isEditable argument, and InsertDetails passes it to every
        /// question view model it builds.
        /// </summary>
        public bool IsSubmitted
        {
            set
            {
                _isSubmitted = value;
                OnPropertyChanged(nameof(IsSubmitted));
            }
            get
            {
                return _isSubmitted;
            }
        }

        bool _isFromUpdate;
        public bool IsFromUpdate
        {
            set
            {
                _isFromUpdate = value;
                OnPropertyChanged(nameof(IsFromUpdate));
            }
            get
            {
                return _isFromUpdate;
            }
        }

        bool _isApproved;
        public bool IsApproved
        {
            set
            {
                _isApproved = value;
                OnPropertyChanged(nameof(IsApproved));
            }
            get
            {
                return _isApproved;
            }
        }
        #endregion

        #region Constructors (Relation to DI)
        /// <summary>
        /// IsSubmitted and IsFromUpdate are read by InsertDetails when the cells are built, so they
        /// are fixed here before any report is loaded.
        /// </summary>
        public BaseIncidentReportViewModel(GalbeRio.Common.DependencyService.IDialogService dialogService, IIncidentReportFormService incidentReportFormService, bool isEditable, EventHandler viewCellUpdateHeightHandler, bool isFromUpdate)
        {

            IsSubmitted = isEditable;
            IsFromUpdate = isFromUpdate;
            _dialogService = dialogService;

            _incidentReportFormService = incidentReportFormService;

            // Starts background location listening through the platform service only when the
            // geolocator is not already listening.
            StartGeoLocator();

            // The sender and arguments are dropped and the view handler is called with nulls; a
            // null handler is skipped by the null-conditional call.
            ForceViewCellUpdateHandler += (o, e) => { viewCellUpdateHeightHandler?.Invoke(null, null); };
            UpdateLinkedQuestionHandler += (o, e) => { UpdateLinkedQuestion(e); };
        }
        #endregion

        #region Methods
        /// <summary>
        /// Runs on a thread-pool task and returns at once, so callers cannot await the load, and
        /// every property change below is raised from that background thread. A NotificationID of 0
        /// fetches the report by ComplianceID; any other value uses the passed record itself, cast
        /// to Compliance.
        /// </summary>
        public void GetIncidentReportDetails(ComplianceSubmitted complianceSubmitted)
        {
            Task.Run(async () =>
            {
                IsDigitalOccurenceLogTemplate = complianceSubmitted.ComplianceFormTemplateId == UserDefaultsManager.IncidentReport.DigitalOccurenceTemplateId;

                LoadingPlaceHolder = LoadingMessage;
                IsBusy = true;

                // This instance is replaced in both branches below.
                var incidentReport = new GalbeRio.Common.Models.ComplianceForm.Compliance();

                if (complianceSubmitted.NotificationID == 0)
                {
                    incidentReport = await GetCompliance(complianceSubmitted.ComplianceID);
                }
                else
                {
                    incidentReport = (GalbeRio.Common.Models.ComplianceForm.Compliance)complianceSubmitted;
                }

                // Covers a null from GetCompliance, which is returned after a failed fetch as
                // well; busy is cleared and no cells are built.
                if (incidentReport == null)
                {
                    IsBusy = false;
                    await _dialogService.ShowFailedDisplayAlertView(false);
                    return;
                }

                // These four values from the passed record overwrite whatever the service
                // returned, so the list entry's header values win.
                incidentReport.PatrolSiteId = complianceSubmitted.PatrolSiteId;
                incidentReport.PatrolSiteName = complianceSubmitted.PatrolSiteName;
                incidentReport.ComplianceReportId = complianceSubmitted.ComplianceReportId;
                incidentReport.ModifiedByName = complianceSubmitted.ModifiedByName;


                InsertDetails(incidentReport);
                IsBusy = false;
            });
        }

        public void InsertDetails(GalbeRio.Common.Models.ComplianceForm.Compliance incidentReport)
        {
            _compliance = incidentReport;

            Title = _compliance.Title;

            SiteName = _compliance.PositionName;
            PatrolSiteName = _compliance.PatrolSiteName;
            ComplianceReportId = incidentReport.ComplianceReportId;
            ModifiedByName = _compliance.ModifiedByName;
            IsApproved = _compliance.IsApproved.GetValueOrDefault();

            // GetValueOrDefault turns null ids into 0; for example, PositionID null gives
            // _positionId 0 and IsSiteNameVisible false.
            _positionId = _compliance.PositionID.GetValueOrDefault();
            PatrolSiteId = _compliance.PatrolSiteId.GetValueOrDefault();
            // The visibility properties have no setters, so their change notices are raised here
            // once the ids are stored.
            OnPropertyChanged(nameof(IsSiteNameVisible));
            OnPropertyChanged(nameof(IsPatrolSiteNameVisible));

            _complianceId = _compliance.ComplianceID;

            // Stamps each question with the report's patrol site id, which may be null, before the
            // cell view models are built from them.
            foreach (var question in _compliance.Questions)
            {
                question.PatrolSiteId = _compliance.PatrolSiteId;
            }

            // Requires ComplianceFormTemplateId to have a value, because .Value throws
            // InvalidOperationException on null.
            QuestionViewModels = IncidentReportViewModelTypeUtility.ProvideQuestionViewModels(_compliance.Questions, IsSubmitted, _positionId, _complianceId, ForceViewCellUpdateHandler, IsFromUpdate, _compliance.ComplianceFormTemplateId.Value, UpdateLinkedQuestionHandler, _compliance.DateCreated, true);
        }

        /// <summary>
        /// Returns null instead of throwing on a service error. NoInternetException shows its own
        /// alert; any other exception is sent to App Center Crashes, tagged with this method's
        /// name, and then a generic failure alert is shown.
        /// </summary>
        public async Task<GalbeRio.Common.Models.ComplianceForm.Compliance> GetCompliance(int reportId)
        {
            GalbeRio.Common.Models.ComplianceForm.Compliance compliance = null;

            try
            {
                compliance = await _incidentReportFormService.GetComplianceSubmittedTemplate(reportId, UserDefaultsManager.CurrentUserCompanyId);
            }
            catch (GalbeRio.Common.Models.CommonRequest.NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception e)
            {
                Dictionary<string, string> attributes = new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, $"{nameof(BaseIncidentReportViewModel)}.{nameof(GetCompliance)}" } };
                Crashes.TrackError(e, attributes);
                await _dialogService.ShowFailedDisplayAlertView(false);
            }

            return compliance;
        }

        /// <summary>
        /// Looks for the first cell whose question's LinkComplianceQuestionID equals the raising
        /// question's ComplianceQuestionID. A null input, no answers or no linked cell ends it
        /// without change.
        /// </summary>
        public void UpdateLinkedQuestion(BaseIncidentReportQuestionViewModel baseIncidentReportQuestionViewModel)
        {
            if (baseIncidentReportQuestionViewModel == null)
                return;

            if (baseIncidentReportQuestionViewModel.Answers.Count == 0)
                return;

            //Find SelectQuestion with Linked Question
            var selectedItem = QuestionViewModels.FirstOrDefault(cq => cq.Question.LinkComplianceQuestionID == baseIncidentReportQuestionViewModel.Question.ComplianceQuestionID);

            if (selectedItem == null)
                return;

            // Only the last answer's value is forwarded; answers with values "A" then "B" give
            // "B".
            var answer = baseIncidentReportQuestionViewModel.Answers.Select(a => a.ComplianceQuestionValue).LastOrDefault();
            var answers = string.Join(" ", new string[] { answer });

            new GalbeRio.Common.Models.ComplianceForm.Answer().ComplianceQuestionValue = answers;

            // Only a MultiLineCellViewModel receives the linked answer; a linked cell of any other
            // type is left as it is.
            var cell = selectedItem as Cell.CellViewModel.MultiLineCellViewModel;
            if (cell != null)
            {
                cell.UpdateLinkedAnswer(answer);
            }
        }
        void StartGeoLocator()
        {
            if (!CrossGeolocator.Current.IsListening)
            {
                // lets start it
                DependencyService.Get<IBackgroundTasks>().StartLocationListening();
            }
        }

        /// <summary>
        /// Stops at the first question that fails CheckIsAnswered and returns false. An empty list
        /// also returns false, since hasAnswered starts false and nothing sets it, and any
        /// exception gives false.
        /// </summary>
        public bool HasAnsweredAllRequiredFields(List<BaseIncidentReportQuestionViewModel> baseQuestionViewModels)
        {
            var hasAnswered = false;
            try
            {
                foreach (var baseQuestionViewModel in baseQuestionViewModels)
                {
                    hasAnswered = CheckIsAnswered(baseQuestionViewModel.Question);

                    if (!hasAnswered)
                    {
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                hasAnswered = false;
            }

            return hasAnswered;
        }

        /// <summary>
        /// Same rules as the view-model overload, applied to raw questions; CheckIsAnswered calls
        /// it for number groups and choice sub-questions.
        /// </summary>
        public bool HasAnsweredAllRequiredFields(List<GalbeRio.Common.Models.ComplianceForm.Question> questions)
        {
            var hasAnswered = false;
            try
            {
                foreach (var question in questions)
                {
                    hasAnswered = CheckIsAnswered(question);

                    if (!hasAnswered)
                    {
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                hasAnswered = false;
            }

            return hasAnswered;
        }

        /// <summary>
        /// A question that is not required always passes, and a required one with no answers fails.
        /// Text types need a first answer that is not blank after trimming. Answer types not listed
        /// in the switch pass once they have an answer.
        /// </summary>
        bool CheckIsAnswered(GalbeRio.Common.Models.ComplianceForm.Question question)
        {
            if (!question.IsRequired)
            {
                return true;
            }

            if (question.IsRequired && question.Answers.Count <= 0)
            {
                return false;
            }


            switch (question.ComplianceAnswerTypeID)
            {
                case GalbeRio.Common.Models.ComplianceForm.AnswerControl.Text:
                case GalbeRio.Common.Models.ComplianceForm.AnswerControl.LongText:
                    var answer = question.Answers.FirstOrDefault();
                    if (answer == null)
                    {
                        return false;
                    }
                    else if (string.IsNullOrEmpty(answer.ComplianceQuestionValue.Trim()))
                    {
                        return false;
                    }
                    break;
                case GalbeRio.Common.Models.ComplianceForm.AnswerControl.Number:
                case GalbeRio.Common.Models.ComplianceForm.AnswerControl.Person_decription:
                    if (question.Answers.FirstOrDefault() == null)
                    {
                        return false;
                    }
                    else
                    {
                        // The loop returns on its first pass, so the first group alone decides the
                        // result, and an empty group fails under the empty-list rule. With no
                        // groups, control falls through to true.
                        foreach (var questionGroup in question.NumberTypeSetAnswers)
                        {
                            return HasAnsweredAllRequiredFields(questionGroup);
                        }
                    }
            
                    break;
                case GalbeRio.Common.Models.ComplianceForm.AnswerControl.MultipleChoice:
                case GalbeRio.Common.Models.ComplianceForm.AnswerControl.SingleChoice:
                    // Answers are checked in order, and the first with no sub-questions returns
                    // true at once. For example, with answer X whose required sub-question is
                    // blank before answer Y with none, the result is false before Y is reached.
                    foreach (var answerItem in question.Answers)
                    {
                        if (answerItem.SubQuestions == null || !answerItem.SubQuestions.Any())
                        {
                            return true;
                        }

                        if (!HasAnsweredAllRequiredFields(answerItem.SubQuestions))
                        {
                            return false;
                        }
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Flattens the answers of every question and reports true if any answer is busy.
        /// </summary>
        protected bool HasLoadingAnswer(List<BaseIncidentReportQuestionViewModel> questionViewModels)
        {
            if (questionViewModels == null) return false;
            return questionViewModels.SelectMany(q => q.Answers).ToList().Any(a => a.IsBusy == true);
        }

        /// <summary>
        /// Only an explicit false in IsUploadSuccess counts as failed; null does not.
        /// </summary>
        protected bool HasFailedAnswer(List<BaseIncidentReportQuestionViewModel> questionViewModels)
        {
            if (questionViewModels == null) return false;
            return questionViewModels.SelectMany(q => q.Answers).ToList().Any(a => a.IsUploadSuccess.HasValue && a.IsUploadSuccess == false);
        }

        /// <summary>
        /// Checks the question level rather than answers: a question that is busy or failed to
        /// fetch its detail makes this true.
        /// </summary>
        protected bool HasLoadingOrFailedQuestion(List<BaseIncidentReportQuestionViewModel> questionViewModels)
        {
            if (questionViewModels == null) return false;
            return questionViewModels.Any(q => q.IsBusy || q.HasFailedFetchingDetail);
        }

        /// <summary>
        /// Collects each cell's Question in cell order, for use where plain models are needed, such
        /// as the list overload of HasAnsweredAllRequiredFields.
        /// </summary>
        public List<GalbeRio.Common.Models.ComplianceForm.Question> ConvertQuestionViewModelToQuestion()
        {
            var questions = new List<GalbeRio.Common.Models.ComplianceForm.Question>();

            foreach (var questionViewModel in QuestionViewModels)
            {
                questions.Add(questionViewModel.Question);
            }

            return questions;

        }
        #endregion

        #region Commands
        /// <summary>
        /// Each read builds a new Command. Only a Yes answer raises PopNavigationEventHandler; No
        /// leaves the form untouched.
        /// </summary>
        public ICommand CancelReportCommand
        {
            get
            {
                return new Command(async (item) =>
                {
                    if (await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_WARNING_TITLE, Constants.ALERTVIEW_UNSAVED_DATA_WILL_BE_LOST_MESSAGE, Constants.ALERTVIEW_YES, Constants.ALERTVIEW_NO, false))
                    {
                        PopNavigationEventHandler?.Invoke(null, false);
                    }

                });
            }
        }

        #endregion
    }
}
