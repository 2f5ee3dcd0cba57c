/*
 * Shows a submitted compliance report for viewing or editing, with toolbar items to cancel and,
 * depending on flags, to share the report as a PDF. Each constructor binds an
 * UpdateComplianceViewModel: one builds it from a manager's report item and report type, the other
 * from a ComplianceSubmitted alone. ProvideDetails then wires the view model's pop event, the PDF
 * saver's saving event and the cancel button. Sharing fetches the PDF through the view model and
 * hands a copy to the IPDFSaveAndOpen service. When that service raises its saving event, the page
 * pushes a file previewer for the reported path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.CustomControls.Control;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using GalbeRio.Interfaces;
using GalbeRio.Views.Common.ComplianceForm.Cell;
using GalbeRio.Views.Common.ComplianceForm.ViewModel;
using GalbeRio.Views.Common.MyProfile.View;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalbeRio.Views.Common.ComplianceForm
{
    public partial class UpdateCompliancePage : BaseContentPage
    {
        private UpdateComplianceViewModel _updateComplianceViewModel;
        /// <summary>
        /// Raised by the view model to force the question list's native table to recompute cell
        /// heights.
        /// </summary>
        public EventHandler ViewCellUpdateHeightHandler;
        private readonly IDialogService _dialogService = DependencyService.Get<IDialogService>();
        /// <summary>
        /// Resolved once per page instance; this same service's saving event is subscribed and
        /// unsubscribed across the page lifecycle.
        /// </summary>
        public IPDFSaveAndOpen FileSaveAndOpen = DependencyService.Get<IPDFSaveAndOpen>();

        public UpdateCompliancePage(ManagerIncidentReportItemViewModel irViewModel, bool isEditable, ReportType reportType, bool isShareable = true)
        {
            InitializeComponent();
            // HACK: Fix for not updating UI height of cell AFTER viewmodel already updated
            // USAGE: https://tinyurl.com/y9ojscee
            ViewCellUpdateHeightHandler += (o, e) =>
            {
                questionListView.ForceNativeTableUpdate();
            };

            BindingContext = _updateComplianceViewModel = new UpdateComplianceViewModel(_dialogService, DependencyService.Get<Client.Interfaces.IIncidentReportFormService>(), isEditable, ViewCellUpdateHeightHandler, irViewModel.IncidentReport, irViewModel, reportType);
            // Sharing here depends on isShareable, while ProvideDetails separately adds a share
            // item when isEditable is true.
            if (isShareable)
                ProvideShareButton(irViewModel.IncidentReport.ComplianceID);
            ProvideDetails(isEditable, irViewModel.IncidentReport);
        }

        public UpdateCompliancePage(ComplianceSubmitted complianceSubmitted, bool isEditable)
        {
            InitializeComponent();

            // HACK: Fix for not updating UI height of cell AFTER viewmodel already updated
            // USAGE: https://tinyurl.com/y9ojscee
            ViewCellUpdateHeightHandler += (o, e) =>
            {
                questionListView.ForceNativeTableUpdate();
            };

            BindingContext = _updateComplianceViewModel = new UpdateComplianceViewModel(_dialogService, DependencyService.Get<Client.Interfaces.IIncidentReportFormService>(), isEditable, ViewCellUpdateHeightHandler, complianceSubmitted);
            ProvideDetails(isEditable, complianceSubmitted);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so the page is left only through
            // the cancel confirmation or the view model's pop event.
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Removing before adding leaves exactly one OnSavingDocument subscription. This holds
            // after the one made in ProvideEventHandler and after repeated appearances.
            FileSaveAndOpen.SavingDocumentEventHandler -= OnSavingDocument;
            FileSaveAndOpen.SavingDocumentEventHandler += OnSavingDocument;
        }

        protected override void OnDisappearing()
        {
            // Unsubscribing here keeps a page that is no longer visible from reacting to saving
            // events.
            FileSaveAndOpen.SavingDocumentEventHandler -= OnSavingDocument;
            base.OnDisappearing();
        }

        private void ProvideDetails(bool isEditable, ComplianceSubmitted incidentReport)
        {
            ViewCellUpdateHeightHandler += (o, e) =>
            {
                questionListView.ForceNativeTableUpdate();
            };
            ProvideEventHandler();
            ProvideCancelButton();

            if (isEditable)
            {
                Title = Constants.INCIDENT_REPORT_UPDATE_REPORT_TITLE;
                ProvideShareButton(incidentReport.ComplianceID);
            }
        }

        private void ProvideShareButton(int complianceID)
        {
            ToolbarItems.Add(new ToolbarItem(Constants.INCIDENT_REPORT_UPDATE_REPORT_SHARE, null, async () =>
            {
                var pdfStream = await _updateComplianceViewModel.GetCompliancePDF(complianceID);

                // A missing or zero-length stream ends the action with a failure alert, and
                // nothing is saved.
                if(pdfStream == null || pdfStream.Length == 0)
                {
                    await _dialogService.ShowFailedDisplayAlertView(Constants.INCIDENT_REPORT_UPDATE_REPORT_SHARE_FAILED, false);
                    return;
                }

                // The fetched stream is copied into a new MemoryStream, and that copy is what the
                // saver receives.
                MemoryStream stream = new MemoryStream();
                pdfStream.CopyTo(stream);

                var fileName = Constants.INCIDENT_REPORT_FILE_NAME;

                await DependencyService.Get<IPDFSaveAndOpen>().SaveAndView(
                    fileName,
                    stream,
                    PDFOpenContext.ChooseApp,
                    "",
                    false
                    );

            }, ToolbarItemOrder.Default));
        }

        private void ProvideCancelButton()
        {
            ToolbarItems.Add(new ToolbarItem(Constants.ACTIONSHEETVIEW_CANCEL, null, async () =>
            {
                // Closing requires a Yes in the unsaved-data warning; a No leaves the page open.
                var isDismiss = await DisplayAlert(Constants.ALERTVIEW_WARNING_TITLE, Constants.ALERTVIEW_UNSAVED_DATA_WILL_BE_LOST_MESSAGE
                                          , Constants.ALERTVIEW_YES, Constants.ALERTVIEW_NO);
                if (isDismiss)
                    await Navigation.PopModalAsync();

            }, ToolbarItemOrder.Default));
        }

        private void ProvideEventHandler()
        {
            // The isReloadPrevPage value is not used; every raise pops the modal on the main
            // thread.
            _updateComplianceViewModel.PopNavigationEventHandler += (s, isReloadPrevPage) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopModalAsync();
                });
            };

            FileSaveAndOpen.SavingDocumentEventHandler += OnSavingDocument;
        }

        private void OnSavingDocument(object sender, EventArgs eventArgs)
        {
            // The args are cast to FileManagementEventArgs to read the saved file's path for the
            // previewer.
            var evtData = (FileManagementEventArgs)eventArgs;
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PushAsync(new FilePreviewerPage(evtData.FilePath, true, false, "fileattachments"));
            });
        }
    }
}
