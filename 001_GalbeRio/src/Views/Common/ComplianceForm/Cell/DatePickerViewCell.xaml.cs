/*
 * Code-behind for a compliance form cell built around a date picker: tapping the text focuses the
 * picker, tapping today sets today's date, and picker property changes refresh the answer on the
 * cell's view model.
 */
using GalbeRio.ValueConverter;
using GalbeRio.ValueConverter.Compliance;
using GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel;
using Xamarin.Forms.Xaml;

namespace GalbeRio.Views.Common.ComplianceForm.Cell
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DatePickerViewCell : BaseComplianceViewCell
    {
        public DatePickerViewCell()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }

        void OnTappedText(object sender, System.EventArgs e)
        {
            customDatePicker.Focus();
        }
        void OnTappedToday(object sender, System.EventArgs e)
        {
            this.customDatePicker.Date = System.DateTime.Today;
        }

        void OnDatePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Falls back to the parent view's binding context when the cell has none; if neither
            // is a DatePickerCellViewModel, nothing is updated.
            var viewModel = (this.BindingContext ?? ParentView.BindingContext) as DatePickerCellViewModel;
            if(viewModel != null)
            {
                // Runs for every reported property change, since e.PropertyName is not checked.
                viewModel.UpdateAnswer(); 
            }
        }
    }
}
