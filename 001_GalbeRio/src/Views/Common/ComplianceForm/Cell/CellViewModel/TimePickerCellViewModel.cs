/*
 * Backs a time-picker question cell. It loads stored details in the background only to set
 * ComplianceDetailID and clear FailedMessage, and leaves Answers as the base class provides it.
 * UpdateAnswer copies Answers into Question.Answers when called, and FailedLoadCommand retries the
 * load.
 */
namespace GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel
{
    using GalbeRio.Common.Models.ComplianceForm;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive;
    using System.Threading.Tasks;
    using System.Windows.Input;

    public class TimePickerCellViewModel : BaseIncidentReportQuestionViewModel
    {
        public TimePickerCellViewModel(GalbeRio.Common.Models.ComplianceForm.Question question, bool isAnswerIncludedOnFetch = true) : base(question, isAnswerIncludedOnFetch)
        {
            Task.Run(async () =>
            {
                await this.GetDetails();
            });
        }


        /// <summary>
        /// Stored details are fetched only when Answers is empty. The fetched answers are not
        /// copied into Answers here.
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

            base.Question.ComplianceDetailID = questionFilter.ComplianceDetailID;
            base.FailedMessage = string.Empty;
        }



        /// <summary>
        /// Shallow copy: the list is new, but the Answer objects are shared.
        /// </summary>
        internal void UpdateAnswer()
        {
            base.Question.Answers = new List<GalbeRio.Common.Models.ComplianceForm.Answer>(Answers);
        }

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
