/*
 * Cell for a location question; a tap on its options area is passed on the main thread to the
 * bound location view model's QuestionTapped.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel;

namespace GalbeRio.Views.Common.ComplianceForm.Cell
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationViewCell : BaseComplianceViewCell
    {
        public LocationViewCell()
        {
            InitializeComponent();
        }

        public void OnOptionsTapped(object sender, EventArgs args)
        {
            // The cell's own binding context is used when set, otherwise the parent view's.
            Device.BeginInvokeOnMainThread(async () => { await ((BindingContext ?? ParentView.BindingContext) as LocationCellViewModel).QuestionTapped(); });
        }
    }
}
