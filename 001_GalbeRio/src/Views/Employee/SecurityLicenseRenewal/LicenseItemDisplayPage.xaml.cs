/*
 * Shows one security license on a read-only page whose bindings come from a view model built from
 * the license and the edit flag. Tapping an attachment opens a file previewer on either the local
 * file or the remote attachment. Editing pushes a LicenseItemPage and passes along the list-reload
 * handler supplied by the caller; when that page raises its close event, this page pops itself off
 * the stack.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GalbeRio.ViewModels;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.ComplianceRenewal;
using GalbeRio.Views.Common.MyProfile.View;
using GalbeRio.Client;



namespace GalbeRio.Views.Employee.SecurityLicenseRenewal
{
    public partial class LicenseItemDisplayPage : ContentPage
    {
        private LicenseItemDisplayViewModel _licenseItemDisplayViewModel;

        /// <summary>
        /// Kept only so it can be forwarded to the edit page, which raises it to refresh the
        /// license list.
        /// </summary>
        private readonly EventHandler ReloadListEventHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:GalbeRio.Views.Employee.SecurityLicenseRenewal.LicenseItemDisplayPage"/> class.
        /// </summary>
        /// <param name="securityLicense">Security license.</param>
        /// <param name="isEditable">If set to <c>true</c> is editable.</param>
        public LicenseItemDisplayPage (SecurityLicense securityLicense, EventHandler eventHandler, bool isEditable = false)
        {
            InitializeComponent ();

            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetBackButtonTitle(this, "Back");

            _licenseItemDisplayViewModel = new LicenseItemDisplayViewModel(securityLicense, isEditable);
            ReloadListEventHandler = eventHandler;

            // The command receives the tapped attachment as its parameter and previews it on the
            // main thread.
            _licenseItemDisplayViewModel.ViewAttachmentCommand = new Command(async (item) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var attachment = ((item as ComplianceRenewalAttachment));
                    // Uses the local file's full path when IsLocalFile is set, otherwise the
                    // remote attachment's URL.
                    var filePre = new FilePreviewerPage(
                        attachment.IsLocalFile ? attachment.LocalFile.CompleteFilePath : attachment.RemoteAttachment.FileAttachmentURL, false, false, "fileattachments");

                    await Navigation.PushAsync(filePre);
                });
            });

            this.BindingContext = _licenseItemDisplayViewModel;
        }

        private void EditSecurityLicence(object sender, EventArgs e)
        {
            var licenseItemPage = new LicenseItemPage(_licenseItemDisplayViewModel.SecurityLicense, ReloadListEventHandler);

            // After the edit page closes, this display page pops itself, so it never shows the
            // license as it was before the edit.
            licenseItemPage.CloseEventHandler += ReloadHandler ;


            this.Navigation.PushAsync(licenseItemPage);
        }

        private void ReloadHandler(object sender, EventArgs e)
        {
            // Runs the pop on the main thread whichever thread raised the close event.
            Device.BeginInvokeOnMainThread(async () =>
               {
                   await Navigation.PopAsync();
               });
        }
    }
}
