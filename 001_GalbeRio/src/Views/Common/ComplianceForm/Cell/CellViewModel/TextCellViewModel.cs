/*
 * Backs a free-text question cell that holds exactly one answer. The constructor loads details on
 * a background task. ProvideInitialDetail then takes the first stored answer, or a new empty one,
 * and copies the list into Question.Answers. UpdateAnswer copies Answers into Question.Answers
 * again after the text has been edited.
 */
namespace GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using GalbeRio.Common.Models.ComplianceForm;
    using System.Linq;
    using System.Reactive;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using UtilityClass;
    using Xamarin.Forms;

    public class TextCellViewModel : BaseIncidentReportQuestionViewModel
    {
        public TextCellViewModel(GalbeRio.Common.Models.ComplianceForm.Question question, bool isAnswerIncludedOnFetch = true) : base(question, isAnswerIncludedOnFetch)
        {
            Task.Run(async () =>
            {
                await this.GetDetails();
            });
        }


        /// <summary>
        /// Stored details are fetched only when Answers is empty. A null result leaves the cell
        /// untouched and FailedMessage unchanged.
        /// </summary>
        private async Task GetDetails()
        {
            var questionFilter = base.Question;
            if (!base.Answers.Any())
            {
                questionFilter = await base.CheckAvailableDetails();
            }

            if (questionFilter == null)
            {
                return;
            }

            this.ProvideInitialDetail(questionFilter);

            base.Question.ComplianceDetailID = questionFilter.ComplianceDetailID;
            base.FailedMessage = string.Empty;
        }

        /// <summary>
        /// Replaces the Answers collection instead of clearing it, so bindings see a new instance.
        /// A missing answer becomes one with a null id and an empty value, so a new form shows a
        /// blank entry.
        /// </summary>
        private void ProvideInitialDetail(GalbeRio.Common.Models.ComplianceForm.Question question)
        {
            var items = new ObservableCollection<GalbeRio.Common.Models.ComplianceForm.Answer>();

            var file = question.Answers?.FirstOrDefault();
            if (file == null)
            {
                var answer = new GalbeRio.Common.Models.ComplianceForm.Answer
                {
                    ComplianceAnswerID = null,
                    ComplianceQuestionValue = string.Empty
                };
                items.Add(answer);
            }
            else
            {
                items.Add(file);
            }

            this.Answers = items;
            base.Question.Answers = new List<Answer>(Answers);
        }

        /// <summary>
        /// The list is copied, so later changes to the Answers collection reach Question.Answers
        /// only when this runs again. The Answer objects themselves are shared.
        /// </summary>
        internal void UpdateAnswer()
        {
            base.Question.Answers = new List<GalbeRio.Common.Models.ComplianceForm.Answer>(Answers);
        }

        /// <summary>
        /// A new Command is built on each get; it reruns GetDetails.
        /// </summary>
        public ICommand FailedLoadCommand
        {
            get
            {
                return new Xamarin.Forms.Command(async (item) =>
                {
                    base.FailedMessage = string.Empty;
                    await this.GetDetails();
                });
            }
        }
    }
}
