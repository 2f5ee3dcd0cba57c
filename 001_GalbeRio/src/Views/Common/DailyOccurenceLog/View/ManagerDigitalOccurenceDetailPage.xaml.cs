/*
 * Shows one occurrence log in detail and lets the user open its attachments or export the log as a
 * PDF. The view model is built from the tapped list item, a manager flag that defaults to true,
 * and the occurrence and dialog services. It raises ProceedToAttachmentViewer, which pushes a file
 * previewer for the attachment link. The view tap asks the view model for the PDF, shows a failure
 * alert for a missing or empty stream, and otherwise gives a copy to the platform save-and-view
 * service.
 */
using System;
using System.IO;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.DigitalOccurence;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using GalbeRio.Interfaces;
using GalbeRio.Views.Common.DailyOccurenceLog.ViewModel;
using GalbeRio.Views.Common.MyProfile.View;

namespace GalbeRio.Views.Common.DailyOccurenceLog.View
{
    public partial class ManagerDigitalOccurenceDetailPage : ContentPage
    {
        ManagerDigitalOccurenceDetailViewModel _viewModel;
        public EventHandler TriggerHeightAdjust;

        public ManagerDigitalOccurenceDetailPage(ManagerDigitalOccurenceItemViewModel digitalOccurenceLog, bool isManager = true)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, Constants.BACK_BUTTON_TITLE);
            BindingContext = _viewModel = new ManagerDigitalOccurenceDetailViewModel(isManager,digitalOccurenceLog, DependencyService.Get<IDigitalOccurenceService>(), DependencyService.Get<IDialogService>());
            _viewModel.ProceedToAttachmentViewer += OnProceedToAttachmentViewer;
        }

        private async void OnProceedToAttachmentViewer(object sender, DigitalOccurenceAttachmentDetail e)
        {

            Device.BeginInvokeOnMainThread(async () => {

                await Navigation.PushAsync(new FilePreviewerPage(e.AttachmentPathLink, false, false, "fileattachments"));
            });
        }




    void ViewHandleTapped(object sender, EventArgs args)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var pdfStream = await _viewModel.GetDigitalOcurrenceLogPDF();
                // A null stream and a zero-length stream both count as failures, and the tap ends
                // after the alert.
                if (pdfStream == null || pdfStream.Length == 0)
                {
                    await DependencyService.Get<IDialogService>().ShowFailedDisplayAlertView(Constants.INCIDENT_REPORT_UPDATE_REPORT_SHARE_FAILED, false);
                    return;
                }
                MemoryStream memoryStream = new MemoryStream();
                pdfStream.CopyTo(memoryStream);
                // The file name combines the log's creation date in the report date format with
                // the site name with all spaces removed. For example, a site named "North Gate"
                // contributes "NorthGate".
                var pdfName = string.Format(
                    Constants.DigitalOccurrenceLog.DIGITAL_OCCURRENCE_PDF_NAME,
                    _viewModel.DigitalOccurenceLog.DigitalOccurenceLog.DateCreated.Value.ToString(Constants.DigitalOccurrenceLog.DIGITAL_OCCURRENCE_REPORT_DATE_FORMAT),
                    _viewModel.DigitalOccurenceLog.DigitalOccurenceLog.SiteName.Replace(" ", string.Empty));
                await DependencyService.Get<IPDFSaveAndOpen>().SaveAndView(pdfName, memoryStream, PDFOpenContext.ChooseApp, "", false);
            });
        }
    }
}
