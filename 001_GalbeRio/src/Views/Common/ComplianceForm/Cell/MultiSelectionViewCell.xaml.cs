/*
 * Turns tap gestures on a multi-selection compliance cell into view-model calls. Each handler
 * takes the tapped item from the tap's parameter and uses the cell's binding context, or the
 * parent view's when the cell has none.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel;

namespace GalbeRio.Views.Common.ComplianceForm.Cell
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiSelectionViewCell : BaseComplianceViewCell
    {
        public MultiSelectionViewCell()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }

        void OnRemoveItem(object sender, EventArgs args)
        {
            // The hard cast requires a tap-gesture event; a parameter that is not an Answer
            // becomes null and is passed on unchanged.
            var answer = ((TappedEventArgs)args).Parameter as Answer;
            ((BindingContext ?? ParentView.BindingContext) as MultiSelectionCellViewModel).RemoveSelectedAnswer(answer, true);
        }

        public void OnOptionsTapped(object sender, EventArgs args)
        {
            // The option is passed to the view model, which decides its new selection state.
            var optItem = ((TappedEventArgs)args).Parameter as ComplianceOptionSelect;
            ((BindingContext ?? ParentView.BindingContext) as MultiSelectionCellViewModel).UpdateOptionItemStatus(optItem);
        }
    }
}
