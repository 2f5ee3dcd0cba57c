/*
 * Code-behind for a compliance-form cell whose editor text changes push an answer update to its
 * view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel;
namespace GalbeRio.Views.Common.ComplianceForm.Cell
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiLineViewCell : BaseComplianceViewCell
    {
        public MultiLineViewCell()
        {
            InitializeComponent();
        }
        private void EditorTextChanged(object sender, TextChangedEventArgs e)
        {
            // Falls back to the parent view's context when the cell has none; a non-matching type
            // yields null, so no update happens.
            var viewModel = (BindingContext ?? ParentView.BindingContext) as MultiLineCellViewModel;
            viewModel?.UpdateAnswer();
        }
    }
}
