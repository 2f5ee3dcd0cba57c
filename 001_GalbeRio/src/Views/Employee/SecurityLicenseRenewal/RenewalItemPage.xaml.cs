/*
 * Edits an employee renewal and submits it through the license renewal service held by the view
 * model. The constructor builds that view model and connects four hooks to it: an attachment
 * viewer command, the list reload handler from the caller, a pop handler, and a handler that opens
 * a renewal type picker. The picker shows cached compliance renewal types of the License kind,
 * sorted by name. The chosen type is written into the renewal, and then the picker pops.
 * NavigationPop closes this page and raises CloseEventHandler, which lets a subscribing display
 * page close as well.
 */
using System;
using System.Linq;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.ComplianceRenewal;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using GalbeRio.Interfaces;
using GalbeRio.ViewModels;
using GalbeRio.Views.Common.MyProfile.View;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;

namespace GalbeRio.Views.Employee.SecurityLicenseRenewal
{
    public partial class RenewalItemPage : BaseContentPage
    {
        private RenewalItemViewModel _renewalItemViewModel;
        /// <summary>
        /// Raised by NavigationPop right after this page starts popping. RenewalItemDisplayPage
        /// subscribes to it so it can close itself too.
        /// </summary>
        public EventHandler CloseEventHandler;
        public RenewalItemPage(GalbeRio.Common.Models.Renewal.EmployeeRenewal employeeRenewal, EventHandler reloadListEventHandler)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetBackButtonTitle(this, "Cancel");
            ILicenseRenewalService licenseRenewalService = DependencyService.Get<ILicenseRenewalService>();
            IDialogService dialogService = DependencyService.Get<IDialogService>();
            _renewalItemViewModel = new RenewalItemViewModel(employeeRenewal, licenseRenewalService, dialogService);
            // Like the display page's viewer, but local files that are not images are opened
            // through the PDF save-and-open service instead of the file previewer.
            _renewalItemViewModel.ViewAttachmentButtonTapped = new Command(async item =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    ComplianceRenewalAttachment renewalItem = item as ComplianceRenewalAttachment;
                    if (renewalItem == null) return;

                    string filePathURL = renewalItem.IsLocalFile ? renewalItem.LocalFile.CompleteFilePath : renewalItem.RemoteAttachment.FileAttachmentURL;
                    FilePreviewerFileType fileType = FileHelper.GetFileType(filePathURL, "fileattachments");
                    // Local files whose type from FileHelper isn't LocalImage are copied and
                    // opened in-app through IPDFSaveAndOpen. Local images and every remote file go
                    // to FilePreviewerPage.
                    if (renewalItem.IsLocalFile && fileType != FilePreviewerFileType.LocalImage)
                    {
                        var pdfStream = renewalItem.LocalFile.Stream;
                        // The using block disposes the copy only after SaveAndView has been
                        // awaited, so the service can use it while opening the file.
                        using (var stream = new System.IO.MemoryStream())
                        {
                            // Resets the source stream to position 0 so CopyTo copies the whole
                            // file. If the stream had already been read, the copy would start
                            // mid-file or come out empty.
                            pdfStream.Position = 0;
                            pdfStream.CopyTo(stream);
                            await DependencyService.Get<IPDFSaveAndOpen>().SaveAndView(renewalItem.LocalFile.FileName, stream,
                                PDFOpenContext.InApp, filePathURL, true);
                        }
                    }
                    else
                    {
                        FilePreviewerPage filePreviewerPage =
                            new FilePreviewerPage(filePathURL, false, false, "fileattachments");
                            
                        await Navigation.PushAsync(filePreviewerPage);
                    }
                });
            });
            // Passed through from the list page so a submitted renewal can trigger a reload of
            // that list.
            _renewalItemViewModel.ReloadListEventHandler = reloadListEventHandler;
            _renewalItemViewModel.NavigationPopEventHandler = NavigationPop;
            _renewalItemViewModel.NavigationSelectionPage = NavigationSelectList;
            BindingContext = _renewalItemViewModel;
        }

        private void NavigationSelectList(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Filters to License compliance types and orders by name, so types named B and A
                // become [A, B] and other compliance types are dropped. Cast needs every item to
                // be a BaseSelectionModel.
                var licenseRenewalTypes = (await CachedData.Instance.GetComplianceRenewalTypes())
                    .Where(crt => crt.ComplianceType == ComplianceRenewalTypeEnum.License)
                    .OrderBy(crt => crt.Name)
                    .ToList().Cast<BaseSelectionModel>().ToList();

                SelectionListViewPage selectionListViewPage = new SelectionListViewPage(licenseRenewalTypes, "Select Renewal");
                // Attached before the picker is pushed. The tapped item goes to the view model,
                // then PopAsync returns the user to this page.
                selectionListViewPage.MyListView.ItemTapped += async (s, itemTapped) =>
                {
                    ComplianceRenewalType item = itemTapped.Item as ComplianceRenewalType;
                    _renewalItemViewModel.UpdateEmployeeRenewal(item);
                    await Navigation.PopAsync();
                };
                await Navigation.PushAsync(selectionListViewPage);
            });
        }

        private void SaveButtonTapped(object sender, EventArgs e)
        {
            // Saving is left entirely to the view model's submit command. This handler only starts
            // it, passing no parameter.
            _renewalItemViewModel.SubmitEmployeeRenewalCommand.Execute(null);
        }

        private void NavigationPop(object sender, EventArgs e)
        {
            // The pop is not awaited, so the close event is raised while this page may still be
            // leaving the stack. A subscribed display page then pops next, removing both pages.
            Navigation.PopAsync();
            CloseEventHandler?.Invoke(null, null);
        }

        void OnTappedText(object sender, EventArgs e)
        {
            // Focusing the date picker when its text is tapped opens the platform date dialog.
            customDatePicker.Focus();
        }
    }
}
