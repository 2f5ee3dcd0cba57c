/*
 * Multi-line text question cell holding one text answer. It loads detail in the background when
 * created, falls back to an empty-text answer and tells the owning cell to redraw once loaded.
 * UpdateLinkedAnswer appends text coming from a linked question. UpdateAnswer copies Answers back
 * into Question.Answers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Common;
using GalbeRio.Common.Models.ComplianceForm;

namespace GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel 
{
    public class MultiLineCellViewModel : BaseIncidentReportQuestionViewModel
    {
        public MultiLineCellViewModel(Question question, EventHandler forceViewCellUpdateHandler, bool isAnswerIncludedOnFetch = true) : base(question, isAnswerIncludedOnFetch)
        {
            ForceViewCellUpdateHandler += (o, e) => {
                forceViewCellUpdateHandler?.Invoke(null, null);
            };
            Task.Run(async () => {
                await GetDetails();
            });
        }

        private async Task GetDetails() {
            var detail = Question;
            if (!Question.Answers.Any()) {
                detail = await CheckAvailableDetails();
            }
            if (detail == null) {
                return;
            }
            ProvideInitialDetail(detail);
            Question.ComplianceDetailID = detail.ComplianceDetailID;
            FailedMessage = string.Empty;
            // The owner is told to redraw only after a successful load, because a null detail
            // returns before this line.
            ForceViewCellUpdateHandler?.Invoke(null, null);
        }

        /// <summary>
        /// Always leaves exactly one answer: the first answer from the detail, or an empty-text one
        /// when there is none.
        /// </summary>
        private void ProvideInitialDetail(Question question) {
            var answers = new ObservableCollection<Answer>();
            var detail = question.Answers?.FirstOrDefault();
            if (detail == null) {
                var defaultAnswer = new Answer
                {
                    ComplianceQuestionValue = string.Empty,
                };
                answers.Add(defaultAnswer);
            }
            else {
                answers.Add(detail);
            }
            Answers = answers;
            Question.Answers = new List<Answer>(Answers);
        }

        internal void UpdateAnswer()
        {
            Question.Answers = new List<Answer>(Answers);
        }

        public ICommand FailedLoadCommand => new Command(async (item) => {
            FailedMessage = string.Empty;
            await GetDetails();
        });

        /// <summary>
        /// Runs on the main thread and appends stringUpdate to the current text with a space: "Gate
        /// open" plus "at night" gives "Gate open at night". With no current answer the result is
        /// an empty string. Only ComplianceQuestionValue is set on the new answer.
        /// </summary>
        internal void UpdateLinkedAnswer(string stringUpdate)
        {            
            Device.BeginInvokeOnMainThread(()=>
            {
                var answer = Answers.FirstOrDefault();
                var currentValue = string.Empty;
                if (answer != null)
                {
                    currentValue = answer.ComplianceQuestionValue;
                    currentValue = currentValue + " " + stringUpdate;
                }
                var updatedAnswer = new Answer()
                {
                    ComplianceQuestionValue = currentValue
                };
                Answers.Clear();
                Answers.Add(updatedAnswer);
                UpdateAnswer();

                // Assigning a new collection raises Answers and IsPlaceholderVisible, which the
                // in-place Clear and Add above do not.
                Answers = new ObservableCollection<Answer>(Question.Answers);
            });
        }
    }
}
