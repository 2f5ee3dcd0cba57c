/*
 * Shows a sign-on sheet view model and, while the page is visible, listens for the PDF service's
 * saving event to open the saved file in a previewer page.
 */
using System;
using GalbeRio.CustomViews;
using GalbeRio.Interfaces;
using GalbeRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Common.Models;
using GalbeRio.Views.Common.MyProfile.View;

namespace GalbeRio.Views.Common.SignOnSheet
{
    public partial class SignOnSheetGeneratePDFPage : BaseContentPage
    {
        public IPDFSaveAndOpen FileSaveAndOpen = DependencyService.Get<IPDFSaveAndOpen>();

        public SignOnSheetGeneratePDFPage(SignOnSheetViewModel signOnSheetViewModel)
        {
            InitializeComponent();

            BindingContext = signOnSheetViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Removing before adding leaves a single subscription when the page appears more than
            // once.
            FileSaveAndOpen.SavingDocumentEventHandler -= OnSavingDocument;
            FileSaveAndOpen.SavingDocumentEventHandler += OnSavingDocument;
        }

        protected override void OnDisappearing()
        {
            // Unsubscribing keeps saves made while this page is hidden from pushing a previewer.
            FileSaveAndOpen.SavingDocumentEventHandler -= OnSavingDocument;
            base.OnDisappearing();
        }

        private void OnSavingDocument(object sender, EventArgs eventArgs)
        {
            // This direct cast throws InvalidCastException for any other EventArgs type.
            var evtData = (FileManagementEventArgs)eventArgs;
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PushAsync(new FilePreviewerPage(evtData.FilePath, true, false, "fileattachments"));
            });
        }

        void CancelButtonTapped(object sender, System.EventArgs e)
        {

            Navigation.PopModalAsync(true);
        }
    }
}
