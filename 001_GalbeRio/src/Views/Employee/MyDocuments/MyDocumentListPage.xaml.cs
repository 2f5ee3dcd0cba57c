/*
 * Shows a list of employee documents backed by MyDocumentListViewModel and opens a tapped document
 * in FilePreviewerPage. The view model is built from services resolved through DependencyService.
 * The page hands the previewer ShareEventhandler together with the view model's HasShareEnabled
 * flag. When the previewer raises that handler with an attachment's AzureFileName, the page finds
 * the document again in MyDocuments and fetches its content through the view model. It then copies
 * the content into a memory stream and passes it to IPDFSaveAndOpen under a cleaned-up file name.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models.MyDocument;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.CustomViews;
using GalbeRio.Interfaces;
using GalbeRio.ViewModels.MyDocuments;
using GalbeRio.Views.Common.MyProfile.View;

namespace GalbeRio.Views.Employee.MyDocuments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyDocumentListPage : BaseContentPage
    {
        private readonly MyDocumentListViewModel _viewModel;
        /// <summary>
        /// The string argument is matched against FileAttachment.AzureFileName, the same value
        /// passed to FilePreviewerPage on tap, so it identifies the document to share.
        /// </summary>
        public EventHandler<string> ShareEventhandler;

        public MyDocumentListPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, Constants.BACK_BUTTON_TITLE);

            IEmployeeDocumentService employeeDocumentService = DependencyService.Get<IEmployeeDocumentService>();
            var dialogService = DependencyService.Get<IDialogService>();

            BindingContext = _viewModel = new MyDocumentListViewModel(employeeDocumentService,
                                                                      dialogService,
                                                                      DependencyService.Get<ICompanyService>());

            ShareEventhandler += (o, e) => 
            {
                // The work is posted with BeginInvokeOnMainThread because it shows an alert and
                // opens a platform viewer.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Lookup is by attachment name; if several documents share an AzureFileName,
                    // the first one in MyDocuments is used.
                    EmployeeDocument empDoc = _viewModel.MyDocuments.Where(d => d.FileAttachment.AzureFileName == e).FirstOrDefault();
                    StreamDetail file = await _viewModel.GetFile(empDoc.EmployeeDocumentId, empDoc.DocumentType);
                    // A null result or a zero-length stream shows the failure alert and ends the
                    // share without saving anything.
                    if (file == null || file.Stream.Length == 0)
                    {
                        await dialogService.ShowFailedDisplayAlertView(Constants.INCIDENT_REPORT_UPDATE_REPORT_SHARE_FAILED, false);
                        return;
                    }
                    // Every character outside ASCII letters and digits becomes an underscore, so
                    // "Pay Slip #3" becomes "Pay_Slip__3"; the extension from StreamDetail is
                    // appended on the next lines.
                    string customTitleWithoutSpecialChar = new Regex(@"[^a-zA-Z0-9]").Replace(empDoc.DocumentName, "_");
                    var memStream = new MemoryStream();
                    // CopyTo reads from the current position, so rewinding first ensures the whole
                    // content is copied even if the stream was read before.
                    file.Stream.Position = 0;
                    file.Stream.CopyTo(memStream);
                    string fileName = customTitleWithoutSpecialChar + file.Extension;
                    await DependencyService.Get<IPDFSaveAndOpen>().SaveAndView(fileName, memStream, PDFOpenContext.ChooseApp, "", false);
                });
            };
        }

        private void InputView_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Each text change runs RefreshCommand once with a null parameter.
            _viewModel.RefreshCommand.Execute(null);
        }

        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is EmployeeDocument document)
            {
                // Every document uses the "fileattachments" content type except one whose
                // lower-cased DocumentType equals PAYSLIP_DOCUMENT_TYPE. A null DocumentType keeps
                // the default through the null-conditional call.
                string contentType = "fileattachments";

                if (document.DocumentType?.ToLower() == _viewModel.PAYSLIP_DOCUMENT_TYPE)
                {
                    contentType = document.DocumentType.ToLower();
                }

                Navigation.PushAsync(new FilePreviewerPage(document.FileAttachment.AzureFileName, contentType, _viewModel.HasShareEnabled, ShareEventhandler, false));
            }
            if (sender is ListView lst)
            {
                // Clearing the selection after handling keeps the tapped row from staying
                // selected.
                lst.SelectedItem = null;
            }
        }
    }
}
