/*
 * Holds the shared state for one question cell in an incident report form: title, required and
 * view-only flags, the bound answer collection, nested sub-question view models and a fetch error
 * message. The constructor copies fields from the Question model and seeds Answers from its
 * answers. The derived cell view models then call CheckAvailableDetails to load detail from the
 * service, using the question-details call when IsFromUpdate is set and the template call
 * otherwise. AddSubQuestions and RemoveSubQuestions grow and shrink the nested list, passing the
 * parent's position, compliance, view-only and handler context to each child. Question.Answers and
 * Answers are separate lists, and derived classes keep them in step by copying Answers back into
 * Question.Answers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.CustomControls.Control;
using GalbeRio.CustomNavigationService;
using GalbeRio.UtilityClass;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel {
    public class BaseIncidentReportQuestionViewModel : BaseViewModel
    {
        public const int MAX_OPTION_COUNT = 4;
        public const int MAX_OPTION_WITH_SEE_MORE_COUNT = 5;
        /// <summary>
        /// An empty message means no error. The setter also raises HasFailedFetchingDetail, so an
        /// error view bound to it shows or hides together with the message.
        /// </summary>
        private string _failedMessage = string.Empty;
        public bool HasFailedFetchingDetail => !string.IsNullOrEmpty(FailedMessage);
        public string FailedMessage {
            get { return _failedMessage; }
            set {
                _failedMessage = value;
                OnPropertyChanged(nameof(FailedMessage));
                OnPropertyChanged(nameof(HasFailedFetchingDetail));
            }
        }

        private string _title;
        public string Title {
            get { return _title; }
            set {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        private bool _isRequired;
        public bool IsRequired {
            get { return _isRequired; }
            set {
                _isRequired = value;
                OnPropertyChanged(nameof(IsRequired));
            }
        }

        /// <summary>
        /// Replacing the collection raises IsPlaceholderVisible, but adding to it or clearing it in
        /// place does not. Code that mutates it in place must raise that property itself, as the
        /// location cell does.
        /// </summary>
        private ObservableCollection<Answer> _answers = new ObservableCollection<Answer>();
        public ObservableCollection<Answer> Answers {
            get { return _answers; }
            set {
                _answers = value;
                OnPropertyChanged(nameof(Answers));
                OnPropertyChanged(nameof(IsPlaceholderVisible));
            }
        }

        private bool _isForViewingOnly;
        public bool IsForViewingOnly {
            get { return _isForViewingOnly; }
            set {
                _isForViewingOnly = value;
                OnPropertyChanged(nameof(IsForViewingOnly));
            }
        }

        private ObservableCollection<BaseIncidentReportQuestionViewModel> _subQuestions = new ObservableCollection<BaseIncidentReportQuestionViewModel>();
        public ObservableCollection<BaseIncidentReportQuestionViewModel> SubQuestions {
            get { return _subQuestions; }
            set {
                _subQuestions = value;
                OnPropertyChanged(nameof(SubQuestions));
            }
        }

        private Question _question;
        public Question Question {
            get { return _question; }
            set {
                _question = value;
                OnPropertyChanged(nameof(Question));
            }
        }

        /// <summary>
        /// The services are resolved from the Xamarin.Forms DependencyService when each instance is
        /// created.
        /// </summary>
        protected readonly IIncidentReportFormService IncidenReportService = DependencyService.Get<IIncidentReportFormService>();
        protected readonly INavigationService NavigationService = DependencyService.Get<INavigationService>();
        protected readonly IDialogService DialogService = DependencyService.Get<IDialogService>();
        public bool IsPlaceholderVisible => Answers == null || !Answers.Any();
        /// <summary>
        /// These handlers are public delegate fields rather than events, so owners can assign them
        /// and derived classes can invoke them directly. Both are handed on to each sub-question
        /// view model built in AddSubQuestions.
        /// </summary>
        public EventHandler ForceViewCellUpdateHandler;
        public EventHandler<BaseIncidentReportQuestionViewModel> UpdateLinkedQuestionHandler;
        /// <summary>
        /// This flag is passed only to the question-details call; the template-details call does
        /// not take it.
        /// </summary>
        public bool IsAnswerIncludedOnFetch;
        public int FormtemplateId;
        public EventHandler<Question> ShowComplianceSelectionPageEventHandler;
        private bool _isFromUpdate;
        public bool IsFromUpdate
        {
            get { return _isFromUpdate; }
            set
            {
                _isFromUpdate = value;
                OnPropertyChanged(nameof(IsFromUpdate));
            }
        }

        /// <summary>
        /// The constructor copies the display fields from the model and then builds Answers. When
        /// the model has no answer list, an empty one is set on the model and Answers stays empty.
        /// </summary>
        public BaseIncidentReportQuestionViewModel(Question question, bool isAnswerIncludedOnFetch = true) 
        {
            Question = question;
            Title = question.Title;
            IsRequired = question.IsRequired;
            IsForViewingOnly = question.IsViewingOnly;
            IsFromUpdate = question.IsFromUpdate;
            IsAnswerIncludedOnFetch = isAnswerIncludedOnFetch;
            FormtemplateId = question.ComplianceFormTemplateId;

            if (Question.Answers == null) {
                Question.Answers = new List<Answer>();
                return;
            }
            // Each answer is rebuilt through the Answer constructor that takes an Answer, so
            // Answers holds new objects rather than the ones in Question.Answers.
            var answers = new List<Answer>();
            answers.AddRange(question.Answers.Select(a=> new Answer(a)));

            // Location questions with at least one answer get an add-icon entry placed first. For
            // example, two stored answers give three items: the icon, then both answers. Derived
            // classes subscribe to Answers only after this constructor runs, so these adds trigger
            // none of their handlers.
            if (Question.ComplianceAnswerTypeID == AnswerControl.Location && answers.Count >= 1) {
                Answers.Add(new Answer(GalbeRio.Common.Constants.ADD_ICON, null));
            }
            foreach(var answer in answers) {
                Answers.Add(answer);
            }
        }

        /// <summary>
        /// With IsAllEmployeeSelect set, the option is matched by EmployeeID; otherwise it is
        /// matched by ComplianceAnswerID. An answer whose matching ID is null never counts as
        /// selected.
        /// </summary>
        public bool CheckIsSelectedOption(Option option) {
            if (Question.IsAllEmployeeSelect) {
                return Answers.Any(a => a.EmployeeID.HasValue && a.EmployeeID.Value == option.EmployeeID);
            }
            return Answers.Any(a => a.ComplianceAnswerID.HasValue && a.ComplianceAnswerID.Value == option.ComplianceAnswerID);
        }

        /// <summary>
        /// Finds the first answer with the same ComplianceAnswerID and returns its detail answer
        /// ID, or 0 when no answer matches.
        /// </summary>
        public int GetComplianceDetailAnswerID(ComplianceOptionSelect item) {
            return Answers.FirstOrDefault(existingAnswer => existingAnswer.ComplianceAnswerID == item.ComplianceAnswerID)?.ComplianceDetailAnswerID ?? 0;
        }

        /// <summary>
        /// Builds sub-question view models for each answer that carries sub-questions and appends
        /// those whose ComplianceQuestionID is not already in SubQuestions. Calling it again with
        /// the same answers therefore adds no repeats of existing children. Answers without
        /// sub-questions are skipped.
        /// </summary>
        public void AddSubQuestions(ObservableCollection<Answer> answers) {
            List<BaseIncidentReportQuestionViewModel> subQuestions = new List<BaseIncidentReportQuestionViewModel>();

            foreach (var answer in answers) {
                if (answer.SubQuestions == null) {
                    continue;
                }
                // The patrol site is stamped on the child models before their view models are
                // built, so it is already set when their constructors run.
                foreach (var sub in answer.SubQuestions) {
                    sub.PatrolSiteId = Question.PatrolSiteId;
                }
                var provided = IncidentReportViewModelTypeUtility.ProvideQuestionViewModels(answer.SubQuestions, 
                                                                                                IsForViewingOnly, 
                                                                                                Question.PositionId, 
                                                                                               Question.ComplianceId, 
                                                                                               ForceViewCellUpdateHandler, 
                                                                                               IsFromUpdate, 
                                                                                               FormtemplateId, 
                                                                                               UpdateLinkedQuestionHandler,
                                                                                               Question.CreatedDateTime,
                                                                                               true);
                subQuestions.AddRange(provided);
            }

            // The existing IDs are collected once, before the loop. Each new child then gets the
            // parent's position, compliance and view-only values, and the add is queued through
            // Device.BeginInvokeOnMainThread.
            var existingSubQuestionIds = SubQuestions.Select(sq => sq.Question.ComplianceQuestionID).ToList();
            foreach (var subQuestion in subQuestions) {
                if (!existingSubQuestionIds.Contains(subQuestion.Question.ComplianceQuestionID)) {
                    subQuestion.Question.PositionId = Question.PositionId;
                    subQuestion.Question.ComplianceId = Question.ComplianceId;
                    subQuestion.Question.IsViewingOnly = Question.IsViewingOnly;

                    Device.BeginInvokeOnMainThread(() => SubQuestions.Add(subQuestion));
                }
            }
        }

        /// <summary>
        /// Removes every sub-question whose ComplianceQuestionID is in questionIds; IDs that match
        /// nothing are ignored.
        /// </summary>
        public void RemoveSubQuestions(List<int> questionIds) {
            // ToList takes a snapshot, because removing from SubQuestions while enumerating a
            // Where query over it would throw.
            var filteredSubQuestions = SubQuestions.Where(sq => questionIds.Contains(sq.Question.ComplianceQuestionID)).ToList();
            if (filteredSubQuestions == null) {
                return;
            }

            foreach(var model in filteredSubQuestions) {
                SubQuestions.Remove(model);
            }
        }

        /// <summary>
        /// Loads fresh detail for the question and returns it. It returns null when the question is
        /// null, the service returns null or a call fails. Failures set FailedMessage instead of
        /// throwing.
        /// </summary>
        public async Task<Question> CheckAvailableDetails() {
            try {
                if (IsBusy) {
                    return null;
                }
                IsBusy = true;
                if (Question == null) {
                    IsBusy = false;return null;
                }
                Question questionDetail = new Question();
                // Saved forms are fetched by compliance ID and question ID; new forms are fetched
                // by template ID and question ID.
                if (IsFromUpdate)
                {
                    questionDetail = await IncidenReportService.GetQuestionDetails(Question.ComplianceId, Question.ComplianceQuestionID, IsAnswerIncludedOnFetch);
                }
                else
                {
                    questionDetail = await IncidenReportService.GetTemplateQuestionDetails(FormtemplateId, Question.ComplianceQuestionID);
                }
                if (questionDetail == null) {
                    return null;
                }
                // The model's answer list is reset before the detail is applied. For text, long
                // text, location and date questions Answers is left as it was, so the derived
                // classes for those types fill both lists themselves from the returned detail.
                Question.Answers = new List<Answer>();
                if (questionDetail.Answers != null && questionDetail.ComplianceAnswerTypeID != AnswerControl.Text && questionDetail.ComplianceAnswerTypeID != AnswerControl.Location && questionDetail.ComplianceAnswerTypeID != AnswerControl.LongText && questionDetail.ComplianceAnswerTypeID != AnswerControl.DatePicker) {
                    
                    Answers = new ObservableCollection<Answer>(questionDetail.Answers);
                }

                return questionDetail;
            }
            catch (NoInternetException) {
                FailedMessage = GalbeRio.Common.Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE;
            }
            catch (ApiValidationException ex) {
                FailedMessage = ex.Message;
            }
            catch (Exception ex) {
                FailedMessage = ex.Message;
            }
            finally {
                IsBusy = false;
            }
            return null;
        }
    }
}
