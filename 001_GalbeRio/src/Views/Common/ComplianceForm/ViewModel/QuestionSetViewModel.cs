/*
 * Builds and holds the cell view models for one numbered question group of a compliance form, and
 * routes events between those cells and the page. The constructor copies the group's title and
 * ids, stamps each question with the patrol site id, then asks IncidentReportViewModelTypeUtility
 * for one view model per question, handing it two handlers. Cells raise ForceViewCellUpdateHandler
 * to reach the page's refresh callback, and UpdateLinkedQuestionHandler to push an answer into a
 * linked cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.UtilityClass;
using GalbeRio.ViewModels;
using GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel;
using static GalbeRio.Common.Constants;

namespace GalbeRio.Views.Common.ComplianceForm.ViewModel
{
    public class QuestionSetViewModel : BaseViewModel
    {
        /// <summary>
        /// Raised by the cells and relayed to the handler given to the constructor, always with
        /// null sender and arguments.
        /// </summary>
        public EventHandler ForceViewCellUpdateHandler;
        /// <summary>
        /// Raised by a cell with its own view model as the argument and routed to
        /// UpdateLinkedQuestion.
        /// </summary>
        public EventHandler<BaseIncidentReportQuestionViewModel> UpdateLinkedQuestionHandler;

        private List<BaseIncidentReportQuestionViewModel> _questionViewCell = new List<BaseIncidentReportQuestionViewModel>();
        public List<BaseIncidentReportQuestionViewModel> QuestionViewModels
        {
            get { return _questionViewCell; }
            set
            {
                _questionViewCell = value;
                OnPropertyChanged("QuestionViewModels");
            }
        }

        public EventHandler ClosePage;

        internal bool _isPersonDescription;
        internal int _complianceId;
        internal int _positionId;
        internal int _formTemplateId;
        public NumberSetQuestionGroup setQuestion;

        string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        bool _isViewingOnly;
        public bool IsViewingOnly
        {
            get { return _isViewingOnly; }
            set
            {
                _isViewingOnly = value;
                OnPropertyChanged("IsViewingOnly");
            }
        }

        public QuestionSetViewModel(
            int complianceId,
            bool isViewingOnly,
            int positionId,
            NumberSetQuestionGroup setQuestion,
            bool isPersonDescription,
            EventHandler forceViewCellUpdateHandler,
            bool isFromUpdate,
            int formtemplateId,
            int? patrolSiteId,
            DateTime? createDateTime
            )
        {
            Title = setQuestion.Title;
            IsViewingOnly = isViewingOnly;
            _isPersonDescription = isPersonDescription;
            _complianceId = complianceId;
            _positionId = positionId;
            _formTemplateId = formtemplateId;
            this.setQuestion = setQuestion;

            // Both handlers are subscribed before they are passed on below, because a delegate is
            // passed by value: subscribing afterwards would leave the cells holding the earlier
            // null value.
            ForceViewCellUpdateHandler += (o, e) =>
            {
                forceViewCellUpdateHandler?.Invoke(null, null);
            };

            UpdateLinkedQuestionHandler += (o, e) =>
            {
                this.UpdateLinkedQuestion(e);
            };
            // Set before the view models are built so the questions already carry the patrol site
            // id when they are wrapped.
            foreach (var question in setQuestion.Questions)
            {
                question.PatrolSiteId = patrolSiteId;
            }
            QuestionViewModels = IncidentReportViewModelTypeUtility.ProvideQuestionViewModels(
                setQuestion.Questions, IsViewingOnly, _positionId, _complianceId, ForceViewCellUpdateHandler,
                isFromUpdate, _formTemplateId, UpdateLinkedQuestionHandler, createDateTime, false);
        }

        /// <summary>
        /// Finds the first cell whose question's LinkComplianceQuestionID equals the given
        /// question's ComplianceQuestionID and passes it the value of the given question's last
        /// answer. Nothing changes when the argument is null, has no answers, or no cell links to
        /// it, and only a MultiLineCellViewModel target is updated.
        /// </summary>
        public void UpdateLinkedQuestion(BaseIncidentReportQuestionViewModel baseIncidentReportQuestionViewModel)
        {
            if (baseIncidentReportQuestionViewModel == null)
                return;

            if (baseIncidentReportQuestionViewModel.Answers.Count == 0)
                return;

            var viewModelLinkedToOtherQuestion = QuestionViewModels.FirstOrDefault(cq => cq.Question.LinkComplianceQuestionID == baseIncidentReportQuestionViewModel.Question.ComplianceQuestionID);
            if (viewModelLinkedToOtherQuestion == null)
                return;

            var linkedQuestionAnswer = baseIncidentReportQuestionViewModel.Answers.Select(a => a.ComplianceQuestionValue).LastOrDefault();
            if (viewModelLinkedToOtherQuestion is MultiLineCellViewModel multiLine)
            {
                multiLine.UpdateLinkedAnswer(linkedQuestionAnswer);
            }
        }

        /// <summary>
        /// A new Command is built on every get, and running it only raises ClosePage.
        /// </summary>
        public ICommand UpdateQuestionCommand
        {
            get
            {
                return new Command((object item) =>
                {
                    ClosePage?.Invoke(null, null);
                });
            }
        }
    }
}
