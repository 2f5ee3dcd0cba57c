using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.CustomControls.Control;
using GalbeRio.Views.Common.ComplianceForm.ViewModel;

namespace GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel
{
    /// <summary>
    /// Cell for a question answered by picking one option. Up to MAX_OPTION_WITH_SEE_MORE_COUNT
    /// options show in the cell; past that the first MAX_OPTION_COUNT show with a "see more" row
    /// that opens the full list. The chosen option's sub-questions show under the cell.
    /// </summary>
    public class SingleSelectCellViewModel : BaseIncidentReportQuestionViewModel
    {
        private ObservableCollection<ComplianceOptionSelect> _options = new ObservableCollection<ComplianceOptionSelect>();
        public ObservableCollection<ComplianceOptionSelect> Options
        {
            get { return _options; }
            set
            {
                _options = value;
                OnPropertyChanged(nameof(Options));
            }
        }

        private bool _isSeeMoreVisible;
        public bool IsSeeMoreVisible
        {
            get { return _isSeeMoreVisible; }
            set
            {
                _isSeeMoreVisible = value;
                OnPropertyChanged(nameof(IsSeeMoreVisible));
            }
        }

        /// <summary>
        /// The options are offered only while the question can be edited and has no answer yet.
        /// </summary>
        public virtual bool IsOptionsVisible => !IsForViewingOnly && IsPlaceholderVisible;

        public SingleSelectCellViewModel(Question question, EventHandler forceViewCellUpdateHandler, bool isAnswerIncludedOnFetch = true) : base(question, isAnswerIncludedOnFetch)
        {
            ForceViewCellUpdateHandler += (o, e) =>
            {
                forceViewCellUpdateHandler?.Invoke(null, null);
            };

            Task.Run(async () =>
            {
                await GetDetails();
            });
        }

        private async Task GetDetails()
        {
            var detail = Question;
            if (!Answers.Any())
            {
                detail = await CheckAvailableDetails();
            }
            if (detail == null)
            {
                return;
            }

            Question.ComplianceDetailID = detail.ComplianceDetailID;
            if (detail != Question)
            {
                Question.Options = detail.Options;
                Question.TopOptions = detail.TopOptions;
            }

            var options = (detail.TopOptions != null && detail.TopOptions.Any()) ? detail.TopOptions : (detail.Options ?? new List<Option>());
            var shownOptions = options.Count > MAX_OPTION_WITH_SEE_MORE_COUNT ? options.Take(MAX_OPTION_COUNT).ToList() : options;

            // Options, answers and sub-questions are bound to the cell, so they change on the main
            // thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                Options = new ObservableCollection<ComplianceOptionSelect>(shownOptions.Select(o => new ComplianceOptionSelect
                {
                    ComplianceAnswerID = o.ComplianceAnswerID,
                    Answer = o.Answer,
                    EmployeeID = o.EmployeeID,
                    SubQuestions = o.SubQuestions,
                    OrderNumber = o.OrderNumber,
                    IsSelected = CheckIsSelectedOption(o),
                }));
                // Employee questions and questions that came without options get theirs from the
                // full list.
                var allOptionCount = Math.Max(options.Count, detail.Options?.Count ?? 0);
                IsSeeMoreVisible = Question.IsAllEmployeeSelect || !options.Any() || shownOptions.Count < allOptionCount;
                SetAnswers(Answers.ToList());
                FailedMessage = string.Empty;
            });
        }

        /// <summary>
        /// A null option is the "see more" row, which opens the full option list; picking from
        /// there replaces the answers with what was picked.
        /// </summary>
        public virtual void UpdateOptionItemStatus(ComplianceOptionSelect option)
        {
            if (IsForViewingOnly)
            {
                return;
            }

            if (option == null)
            {
                ShowAllOptions();
                return;
            }

            SetAnswers(new List<Answer> { ProvideAnswer(option) });
        }

        /// <summary>
        /// Clears the answer, so the options show again.
        /// </summary>
        public void RemoveAnswer()
        {
            SetAnswers(new List<Answer>());
        }

        protected void ShowAllOptions()
        {
            Question.Answers = new List<Answer>(Answers);
            var page = new ComplianceSelectionPage(Question.PositionId, Question.ComplianceId, Question);
            page.OnSaveSelectedAnswersHandler += (o, answers) =>
            {
                Device.BeginInvokeOnMainThread(() => SetAnswers(answers));
            };

            Device.BeginInvokeOnMainThread(async () =>
            {
                await NavigationService.PushModalAsync(new CustomNavigationPage(page));
            });
        }

        protected Answer ProvideAnswer(ComplianceOptionSelect option)
        {
            return new Answer
            {
                ComplianceDetailID = Question.ComplianceDetailID,
                ComplianceID = ComplianceSelectionViewModel.GetComplianceID(option, Question),
                ComplianceDetailAnswerID = ComplianceSelectionViewModel.GetComplianceDetailAnswerID(option, Question),
                ComplianceQuestionID = Question.ComplianceQuestionID,
                ComplianceAnswerID = option.ComplianceAnswerID,
                ComplianceQuestionValue = option.Answer,
                EmployeeID = option.EmployeeID,
                SubQuestions = option.SubQuestions,
            };
        }

        /// <summary>
        /// Replaces the answers and writes them back to the question. Sub-questions of answers
        /// that were dropped are removed and those of the new answers are added.
        /// </summary>
        protected void SetAnswers(List<Answer> answers)
        {
            var keptAnswerIds = answers.Select(a => a.ComplianceAnswerID).ToList();
            var droppedSubQuestionIds = Answers.Where(a => a.SubQuestions != null && !keptAnswerIds.Contains(a.ComplianceAnswerID))
                                               .SelectMany(a => a.SubQuestions)
                                               .Select(q => q.ComplianceQuestionID)
                                               .ToList();
            RemoveSubQuestions(droppedSubQuestionIds);

            Answers = new ObservableCollection<Answer>(answers);
            Question.Answers = new List<Answer>(answers);
            Question.HasAnswer = answers.Any();
            AddSubQuestions(Answers);

            foreach (var option in Options)
            {
                option.IsSelected = CheckIsSelectedOption(option);
            }

            OnPropertyChanged(nameof(IsOptionsVisible));
            UpdateLinkedQuestionHandler?.Invoke(null, this);
            ForceViewCellUpdateHandler?.Invoke(null, null);
        }

        public ICommand FailedLoadCommand => new Command(async (item) =>
        {
            FailedMessage = string.Empty;
            await GetDetails();
        });
    }
}
