/*
 * A compliance form cell that tells its bound text cell view model to update its answer each time
 * the entry's text changes.
 */
using GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalbeRio.Views.Common.ComplianceForm.Cell
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextViewCell : BaseComplianceViewCell
    {
        public TextViewCell()
        {
            InitializeComponent();
        }
        void CustomEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Falls back to the parent view's binding context when the cell has none, and if
            // neither is a TextCellViewModel the cast yields null and no update runs.
            var data = (this.BindingContext ?? this.ParentView.BindingContext) as TextCellViewModel;

            data?.UpdateAnswer();
        }
    }
}
