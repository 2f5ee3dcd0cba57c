/*
 * Passes the cell's signature pad to its SignatureCellViewModel: a tap on the pad's clear label
 * and a finished stroke both call OnSignatureImaged, and an update tap calls UpdateButton. Each
 * handler takes the cell's binding context, or the parent view's when the cell has none.
 */
namespace GalbeRio.Views.Common.ComplianceForm.Cell
{
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignatureViewCell : BaseComplianceViewCell
    {
        public SignatureViewCell()
        {
            InitializeComponent();

            // This must run after InitializeComponent, because signaturePad exists only once the
            // XAML has loaded.
            signaturePad.ClearLabel.GestureRecognizers
                .Add(new TapGestureRecognizer
                {
                    Command = new Command(() => ((BindingContext ?? this.ParentView.BindingContext) as CellViewModel.SignatureCellViewModel).OnSignatureImaged(signaturePad))
                });
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }

        void OnStrokeCompleted(object sender, EventArgs e)
        {
            ((BindingContext ?? this.ParentView.BindingContext) as CellViewModel.SignatureCellViewModel).OnSignatureImaged(signaturePad);
        }

        public void OnUpdateTapped(object sender, EventArgs args)
        {
            ((BindingContext ?? this.ParentView.BindingContext) as CellViewModel.SignatureCellViewModel).UpdateButton(signaturePad);
        }
    }
}
