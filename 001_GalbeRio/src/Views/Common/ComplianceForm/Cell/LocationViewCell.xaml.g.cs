namespace GalbeRio.Views.Common.ComplianceForm.Cell {
    using Xamarin.Forms.Xaml;

    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LocationViewCell : GalbeRio.Views.Common.ComplianceForm.Cell.BaseComplianceViewCell {
        
        public LocationViewCell() {
            this.InitializeComponent();
        }
        
        public void OnOptionsTapped(object sender, System.EventArgs args) {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => { await ((this.BindingContext ?? this.ParentView.BindingContext) as CellViewModel.LocationCellViewModel).QuestionTapped(); });
        }
    }
}
