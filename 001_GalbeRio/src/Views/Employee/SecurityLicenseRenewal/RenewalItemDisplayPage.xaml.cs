/*
 * Shows one employee renewal, and its attachments can be opened. The constructor creates the view
 * model with an editable flag and gives it a command that opens an attachment in the file
 * previewer. Editing pushes a RenewalItemPage, passes on the list reload handler this page
 * received and subscribes to the edit page's close event. When that edit page pops itself and
 * raises the event, ReloadHandler pops this display page too, so the user lands back on the list.
 */
using System;
using GalbeRio.Common.Models.ComplianceRenewal;
using GalbeRio.ViewModels;
using GalbeRio.Views.Common.MyProfile.View;
using Xamarin.Forms;

namespace GalbeRio.Views.Employee.SecurityLicenseRenewal
{
    public partial class RenewalItemDisplayPage : ContentPage
    {
        private RenewalItemDisplayViewModel _renewalItemDisplayViewModel;
        /// <summary>
        /// Kept only to pass on to the edit page, so saving there can refresh the originating list.
        /// </summary>
        private readonly EventHandler ReloadListEventHandler;
        private bool _isEditable;
        public RenewalItemDisplayPage(GalbeRio.Common.Models.Renewal.EmployeeRenewal employeeRenewal, EventHandler reloadListEventHandler, bool isEditable = false)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetBackButtonTitle(this, "Back");
            _renewalItemDisplayViewModel = new RenewalItemDisplayViewModel(employeeRenewal, isEditable);
            ReloadListEventHandler = reloadListEventHandler;
            _isEditable = isEditable;
            // The command does its work on the main thread. A null parameter, or one that isn't a
            // ComplianceRenewalAttachment, returns without doing anything.
            _renewalItemDisplayViewModel.ViewAttachmentButtonTapped = new Command(async item =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    ComplianceRenewalAttachment renewalItem = item as ComplianceRenewalAttachment;
                    if (renewalItem == null) return;

                    // Local attachments preview from their complete file path and remote ones from
                    // their attachment URL. The two false flags and the "fileattachments" folder
                    // name are passed unchanged.
                    FilePreviewerPage filePreviewerPage =
                        new FilePreviewerPage(renewalItem.IsLocalFile ? renewalItem.LocalFile.CompleteFilePath : renewalItem.RemoteAttachment.FileAttachmentURL, 
                        false, false, "fileattachments");

                    await Navigation.PushAsync(filePreviewerPage);
                });
            });

            BindingContext = _renewalItemDisplayViewModel;
        }

        private void EditEmployeeRenewal(object sender, EventArgs e)
        {
            var renewalItemPage = new RenewalItemPage(_renewalItemDisplayViewModel.EmployeeRenewal, ReloadListEventHandler);
            Navigation.PushAsync(renewalItemPage);
            // Subscribed after the push. The handler runs when the edit page raises its close
            // event after popping itself.
            renewalItemPage.CloseEventHandler += ReloadHandler;
        }

        private void ReloadHandler(object sender, EventArgs e)
        {
            // Runs the second pop on the main thread, so both the edit page and this page leave
            // the stack.
            Device.BeginInvokeOnMainThread(async () => 
            {
                await Navigation.PopAsync();
            });
        }
    }
}
