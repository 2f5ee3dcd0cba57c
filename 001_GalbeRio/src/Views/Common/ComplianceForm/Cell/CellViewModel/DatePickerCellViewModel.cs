/*
 * Date question cell that starts loading its answer in the background when it is created and keeps
 * a single date answer in both Answers and Question.Answers. When no answer exists locally it
 * fetches detail from the service. When neither source has an answer it defaults to today's date
 * in the request format. FailedLoadCommand retries the load after an error.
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

namespace GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel {
    public class DatePickerCellViewModel : BaseIncidentReportQuestionViewModel
    {
        public DatePickerCellViewModel(Question question, bool isAnswerIncludedOnFetch = true) : base(question, isAnswerIncludedOnFetch)
        {
            Task.Run(async () => {
                await GetDetails();
            });
        }

        /// <summary>
        /// Checks the view model's Answers, not Question.Answers, to decide whether to fetch. A
        /// null result leaves the cell unchanged, with any FailedMessage still in place.
        /// </summary>
        private async Task GetDetails() {
            var detail = Question;
            if (!Answers.Any()) {
                detail = await CheckAvailableDetails();
            }
            if (detail == null) {
                return;
            }
            ProvideInitialDate(detail);
            Question.ComplianceDetailID = detail.ComplianceDetailID;
            FailedMessage = string.Empty;
        }

        /// <summary>
        /// Replaces Answers with a one-item collection and copies it into Question.Answers; any
        /// exception here is caught and ignored.
        /// </summary>
        private void ProvideInitialDate(Question question) {
            try {

                var answers = new ObservableCollection<Answer>();
                var detail = question.Answers?.FirstOrDefault();
                if (detail == null) {
                    var selectedDateStringValue = new Answer
                    {
                        ComplianceAnswerID = null,
                        ComplianceQuestionValue = DateTime.Today.ToString(GalbeRio.Common.Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT),
                    };
                    answers.Add(selectedDateStringValue);
                }
                else
                {
                    answers.Add(detail);
                }


                Answers = answers;

                Question.Answers = new List<Answer>(Answers);

            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Copies Answers into a new list on Question, so the model holds the cell's current value.
        /// </summary>
        internal void UpdateAnswer()
        {
            Question.Answers = new List<Answer>(Answers);
        }

        public ICommand FailedLoadCommand => new Command(async (item) => {
            FailedMessage = string.Empty;
            await GetDetails();
        });
    }
}
