/*
 * Location question cell whose answer is picked on a modal selection page. A handler on Answers
 * runs on every add or clear: it keeps the label, placeholder, Question.Answers and
 * Question.HasAnswer in step and asks the owning cell to redraw. The rest of the class therefore
 * only changes Answers in place. Details load in the background at construction, and again through
 * FailedLoadCommand, which clears the answers first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Common;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.CustomControls.Control;

namespace GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel {
    public class LocationCellViewModel : BaseIncidentReportQuestionViewModel
    {
        private string _answerLabel = string.Empty;
        public string AnswerLabel {
            get { return _answerLabel; }
            set {
                _answerLabel = value;
                OnPropertyChanged(nameof(AnswerLabel));
            }
        }

        public LocationCellViewModel(Question question, EventHandler forceViewCellUpdateHandler, bool isAnswerIncludedOnFetch = true) : base(question, isAnswerIncludedOnFetch)
        {
            // Forwards each call to the caller's handler with a null sender and null arguments.
            ForceViewCellUpdateHandler += (o, e) => {
                forceViewCellUpdateHandler?.Invoke(null, null);
            };
            // The handler is bound to the collection that exists now. Assigning a new Answers
            // collection would detach it, so this class only clears and adds.
            Answers.CollectionChanged += (o, e) => {
                ProvideAnswerLabel();
                OnPropertyChanged(nameof(IsPlaceholderVisible));
                ForceViewCellUpdateHandler?.Invoke(null, null);
                Question.Answers = new List<Answer>(Answers);
                Question.HasAnswer = Question.Answers.Any();
            };

            Task.Run(async () => {
                await GetDetails();
            });
        }

        private async Task GetDetails() {
            var detail = Question;
            // Uses the stored answers when the model has any and fetches otherwise. The fetch
            // leaves Answers untouched for location questions, so the loop below adds them.
            if(!Question.Answers.Any()) {
                detail = await CheckAvailableDetails();
            }
            if(detail == null) {
                return;
            }
            if (detail.Answers == null) {
                OnPropertyChanged(nameof(IsPlaceholderVisible));
                ForceViewCellUpdateHandler?.Invoke(null, null);
                return;
            }

            // detail.Answers is read once, so the handler replacing Question.Answers on each add
            // does not disturb this loop.
            foreach (var item in detail.Answers) {
                Answers.Add(item);
            }
            Question.ComplianceDetailID = detail.ComplianceDetailID;
            FailedMessage = string.Empty;
        }

        /// <summary>
        /// Syncs the model before handing it to the page. A saved selection replaces the current
        /// answer with the first chosen item; an empty selection keeps the current answer.
        /// </summary>
        public async Task QuestionTapped() {
            Question.Answers = new List<Answer>(Answers);

            var page = new ComplianceSelectionPage(Question.PositionId, Question.ComplianceId, Question);
            page.OnSaveSelectedAnswersHandler += (o, answers) => {
                var selected = answers.FirstOrDefault();
                if (selected == null) {
                    return;
                }
                Answers.Clear();
                Answers.Add(selected);
            };

            await NavigationService.PushModalAsync(new CustomNavigationPage(page));
        }

        private void ProvideAnswerLabel() {
            // The label is an empty string when there is no answer.
            var answer = Answers.FirstOrDefault();
            AnswerLabel = answer == null ? string.Empty : answer.ComplianceQuestionValue;
        }

        public ICommand FailedLoadCommand => new Command(async (item) => {
            Answers.Clear();
            FailedMessage = string.Empty;
            await GetDetails();
        });
    }
}
