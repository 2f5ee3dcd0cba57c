/*
 * Code-behind for a compliance-form cell with a numeric counter, plus and minus labels, an
 * editable value and a list of sub-question sets. Each handler finds the NumberCellViewModel on
 * the cell's own BindingContext, or on the parent view's when that is null, and passes the work to
 * it: stepping the counter, recording typed answers or handling a tapped question set.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.CustomControls.Control;
using GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel;

namespace GalbeRio.Views.Common.ComplianceForm.Cell
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NumberViewCell : BaseComplianceViewCell
    {
        public NumberViewCell()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A label reading "+" steps the counter up by 1, and any other label steps it down by 1.
        /// Stepping down also removes the answer and requests a cell redraw. ArgumentException and
        /// OverflowException are caught, so the shown value stays as it was.
        /// </summary>
        private void OnChangedValue(object sender, EventArgs args)
        {
            Label label = sender as Label;

            if (label == null)
                return;

            try
            {
                NumberCellViewModel numberCellViewModel = (BindingContext ?? ParentView.BindingContext) as NumberCellViewModel;

                if (label.Text.Equals("+"))
                {
                    stepperValue.Text = numberCellViewModel.ParseCounter(stepperValue.Text, 1);
                }
                else
                {
                    stepperValue.Text = numberCellViewModel.ParseCounter(stepperValue.Text, -1);
                    numberCellViewModel.RemoveAnswer();
                    // Raised with null sender and args, and skipped when no handler is attached.
                    numberCellViewModel.ForceViewCellUpdateHandler?.Invoke(null, null);
                }
            }
            catch (ArgumentException)
            {
            }
            catch (OverflowException)
            {
                //stepper value is out of bounds
            }
        }

        void OnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            try
            {
                // Only real edits reach the view model: a change is ignored when either text is
                // null or when the text did not change. Any exception is swallowed.
                if (textChangedEventArgs.OldTextValue == null) return;
                if (textChangedEventArgs.NewTextValue == null) return;
                if (textChangedEventArgs.NewTextValue == textChangedEventArgs.OldTextValue) return;
                NumberCellViewModel viewModel = (BindingContext ?? ParentView.BindingContext) as NumberCellViewModel;
                viewModel.AddedAnswerSubSets(textChangedEventArgs.NewTextValue);
            }
            catch (Exception e)
            {

            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }
        void SubQuestionsItemSelected(object sender, ItemTappedEventArgs e)
        {
            // The tapped item must be a NumberSetQuestionGroup, or this cast throws.
            var x = (NumberSetQuestionGroup)e.Item;
            NumberCellViewModel viewModel = (BindingContext ?? ParentView.BindingContext) as NumberCellViewModel;
            viewModel.QuestionSetTapped(x);
        }
    }
}
