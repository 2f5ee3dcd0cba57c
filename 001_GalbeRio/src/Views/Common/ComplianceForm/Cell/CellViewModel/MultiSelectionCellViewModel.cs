using System;
using System.Collections.Generic;
using System.Linq;
using GalbeRio.Common.Models.ComplianceForm;

namespace GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel
{
    /// <summary>
    /// Cell for a question answered by ticking several options: each tap toggles one option. It
    /// shares the option list, "see more" row and sub-questions of the single-select cell, and
    /// tells the form each time its answers change so a linked question can copy them.
    /// </summary>
    public class MultiSelectionCellViewModel : SingleSelectCellViewModel
    {
        /// <summary>
        /// The options stay on show while answers are added.
        /// </summary>
        public override bool IsOptionsVisible => !IsForViewingOnly;

        public MultiSelectionCellViewModel(Question question, EventHandler forceViewCellUpdateHandler, EventHandler<BaseIncidentReportQuestionViewModel> updateLinkedQuestionHandler, bool isAnswerIncludedOnFetch = true) : base(question, forceViewCellUpdateHandler, isAnswerIncludedOnFetch)
        {
            UpdateLinkedQuestionHandler += (o, e) =>
            {
                updateLinkedQuestionHandler?.Invoke(null, e);
            };
        }

        public override void UpdateOptionItemStatus(ComplianceOptionSelect option)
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

            var selectedAnswer = Answers.FirstOrDefault(a => IsAnswerOfOption(a, option));
            if (selectedAnswer != null)
            {
                RemoveSelectedAnswer(selectedAnswer, true);
                return;
            }

            var answers = Answers.ToList();
            answers.Add(ProvideAnswer(option));
            SetAnswers(answers);
        }

        /// <summary>
        /// Drops one answer; with updateOptionStatus the matching option is shown as not ticked
        /// any more.
        /// </summary>
        public void RemoveSelectedAnswer(Answer answer, bool updateOptionStatus)
        {
            if (IsForViewingOnly || answer == null)
            {
                return;
            }

            var answers = Answers.Where(a => a != answer).ToList();
            SetAnswers(answers);

            if (updateOptionStatus)
            {
                foreach (var option in Options.Where(o => IsAnswerOfOption(answer, o)))
                {
                    option.IsSelected = false;
                }
            }
        }

        bool IsAnswerOfOption(Answer answer, ComplianceOptionSelect option)
        {
            if (Question.IsAllEmployeeSelect)
            {
                return answer.EmployeeID.HasValue && answer.EmployeeID == option.EmployeeID;
            }
            return answer.ComplianceAnswerID.HasValue && answer.ComplianceAnswerID.Value == option.ComplianceAnswerID;
        }
    }
}
