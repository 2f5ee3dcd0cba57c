/*
 * Forwards taps on a single-select question cell to a SingleSelectCellViewModel, taken from the
 * cell's or the parent view's BindingContext.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel;

namespace GalbeRio.Views.Common.ComplianceForm.Cell {
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class SelectionViewCell : BaseComplianceViewCell
    {
        public SelectionViewCell () 
        {
            InitializeComponent ();
        }

        private void OnAnswerTapped(object sender, EventArgs args) {
            var cellViewModel = (this.BindingContext ?? this.ParentView.BindingContext) as SingleSelectCellViewModel;

            // On view-only questions, tapping the current answer does nothing.
            if (cellViewModel.Question.IsViewingOnly) {
                return;
            }

            cellViewModel.RemoveAnswer();
        }

        public void OnOptionsTapped(object sender, EventArgs args) {
            // The tapped option arrives as the gesture's parameter and is passed on to update its
            // selection status.
            var option = ((TappedEventArgs)args).Parameter as ComplianceOptionSelect;

            var cellViewModel = (this.BindingContext ?? this.ParentView.BindingContext) as SingleSelectCellViewModel;
            cellViewModel.UpdateOptionItemStatus(option);
        }

        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
        }
    }
}
