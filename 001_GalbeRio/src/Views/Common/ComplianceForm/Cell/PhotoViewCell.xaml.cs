/*
 * Forwards taps on a photo-attachment cell to a PhotoCellViewModel. Each handler looks up the view
 * model from the cell's own BindingContext, or from the parent view's if the cell has none.
 * Remove, preview and re-upload also read the tapped Answer from the gesture's parameter; add
 * takes no parameter.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel;

namespace GalbeRio.Views.Common.ComplianceForm.Cell {
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class PhotoViewCell : BaseComplianceViewCell {

        public PhotoViewCell() {
            // XAML compilation is skipped for this class, so the markup is loaded when the cell is
            // constructed.
            InitializeComponent();


        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }

        void OnRemoveDocument_Tapped(object sender, EventArgs args) {
            // Parameter is the value bound on the tapped element; anything that is not an Answer
            // becomes null here.
            var photo = ((TappedEventArgs)args).Parameter as Answer;
            // The cell may not have its own context, so the parent view's context is used instead.
            var cellViewModel = (this.BindingContext ?? this.ParentView.BindingContext) as PhotoCellViewModel;
            cellViewModel.RemovePhoto(photo);
        }

        void OnPreviewDocument_Tapped(object sender, EventArgs args) {
            // Queued on the main thread, so the handler returns before the preview has finished.
            Device.BeginInvokeOnMainThread(async () => {
                var photo = ((TappedEventArgs)args).Parameter as Answer;
                var cellViewModel = (this.BindingContext ?? this.ParentView.BindingContext) as PhotoCellViewModel;
                await cellViewModel.PreviewImage(photo);
            });
        }

        void OnAddDocument_Tapped(object sender, EventArgs args) {
            var cellViewModel = (this.BindingContext ?? this.ParentView.BindingContext) as PhotoCellViewModel;
            cellViewModel.ProvideAttachmentPicker();
        }

        void OnReupload_Tapped(object sender, EventArgs args) {
            var photo = ((TappedEventArgs)args).Parameter as Answer;
            var cellViewModel = (this.BindingContext ?? this.ParentView.BindingContext) as PhotoCellViewModel;
            cellViewModel.ReuploadFile(photo);
        }
    }
}
