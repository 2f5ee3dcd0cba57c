/*
 * Builds the list of cell view models for an incident report form. ProvideQuestionViewModels sorts
 * the questions and stamps each Question object with the form's context: compliance, position,
 * template, creation time and a read-only flag. It then asks ProvideQuestionViewModel for the view
 * model that matches each question's answer type. The two event handlers are passed only to the
 * cells whose constructors take them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel;

namespace GalbeRio.UtilityClass
{
    public class IncidentReportViewModelTypeUtility
    {
        /// <summary>
        /// The Question objects are changed in place, so the caller's instances keep these values
        /// afterwards. OrderBy is stable, so questions with the same OrderNumber keep their input
        /// order. An empty sequence gives an empty list. isSubmitted becomes IsViewingOnly on every
        /// question.
        /// </summary>
        public static List<BaseIncidentReportQuestionViewModel> ProvideQuestionViewModels(IEnumerable<Question> questions,
            bool isSubmitted, int positionId, int complianceId, EventHandler forceViewCellUpdateHandler, bool isFromUpdate, int complianceFormTemplateId, EventHandler<BaseIncidentReportQuestionViewModel> updateLinkedQuestionHandler,
            DateTime? createdTime, bool isAnswerIncludedOnFetch = true)
        {
            var baseQuestionViewModels = new List<BaseIncidentReportQuestionViewModel>();
            var orderedQuestions = questions.OrderBy(q => q.OrderNumber);
            foreach (var question in orderedQuestions)
            {
                question.ComplianceId = complianceId;
                question.IsViewingOnly = isSubmitted;
                question.PositionId = positionId;
                question.IsFromUpdate = isFromUpdate;
                question.ComplianceFormTemplateId = complianceFormTemplateId;
                question.CreatedDateTime = createdTime;
                var qvm = ProvideQuestionViewModel(question, forceViewCellUpdateHandler, updateLinkedQuestionHandler, createdTime, isAnswerIncludedOnFetch);
                baseQuestionViewModels.Add(qvm);
            }
            return baseQuestionViewModels;
        }

        /// <summary>
        /// Chooses the cell view model by ComplianceAnswerTypeID. Only the multiple-choice cell
        /// receives the linked-question handler. The date, time and plain text cells receive no
        /// view-update handler. Number and Person_decription share the number cell. Any other type
        /// falls back to the base view model, so every question still gets a row.
        /// </summary>
        static BaseIncidentReportQuestionViewModel ProvideQuestionViewModel(Question question, EventHandler forceViewCellUpdateHandler,
            EventHandler<BaseIncidentReportQuestionViewModel> updateLinkedQuestionHandler, DateTime? dateCreated, bool isAnswerIncludedOnFetch = true)
        {
            switch (question.ComplianceAnswerTypeID)
            {
                case AnswerControl.DatePicker:
                    return new DatePickerCellViewModel(question, isAnswerIncludedOnFetch);
                case AnswerControl.Location:
                    return new LocationCellViewModel(question, forceViewCellUpdateHandler, isAnswerIncludedOnFetch);
                case AnswerControl.LongText:
                    return new MultiLineCellViewModel(question, forceViewCellUpdateHandler, isAnswerIncludedOnFetch);
                case AnswerControl.MultipleChoice:
                    return new MultiSelectionCellViewModel(question, forceViewCellUpdateHandler, updateLinkedQuestionHandler, isAnswerIncludedOnFetch);
                case AnswerControl.Number:
                case AnswerControl.Person_decription:
                    return new NumberCellViewModel(question, forceViewCellUpdateHandler, isAnswerIncludedOnFetch);
                case AnswerControl.Photo_Documents:
                    return new PhotoCellViewModel(question, forceViewCellUpdateHandler, isAnswerIncludedOnFetch);
                case AnswerControl.Signature:
                    return new SignatureCellViewModel(question, forceViewCellUpdateHandler, isAnswerIncludedOnFetch);
                case AnswerControl.Text:
                    return new TextCellViewModel(question, isAnswerIncludedOnFetch);
                case AnswerControl.TimePicker:
                    return new TimePickerCellViewModel(question, isAnswerIncludedOnFetch);
                case AnswerControl.SingleChoice:
                    return new SingleSelectCellViewModel(question, forceViewCellUpdateHandler, isAnswerIncludedOnFetch);
                default:
                    return new BaseIncidentReportQuestionViewModel(question, isAnswerIncludedOnFetch);
            }
        }
    }


}
