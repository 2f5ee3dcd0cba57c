/*
 * Edits one security licence and opens its attachments. On the UK server the licence entry is
 * limited to 16 numeric characters and a warning is shown. The view model is given the caller's
 * reload handler, a handler that pops this page and a command for viewing attachments. That
 * command sends local non-image files as an in-memory copy to the PDF save-and-open service.
 * Remote files and local images go to a FilePreviewerPage instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GalbeRio.Behaviors;
using GalbeRio.CustomControls.Control;
using GalbeRio.Client;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.ComplianceRenewal;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using GalbeRio.Interfaces;
using GalbeRio.ViewModels;
using GalbeRio.Views.Common.MyProfile.View;
using GalbeRio.Client.Interfaces;

namespace GalbeRio.Views.Employee.SecurityLicenseRenewal
{
    public partial class LicenseItemPage : BaseContentPage
    {
        private LicenseItemViewModel _licenseItemViewModel;
        public EventHandler CloseEventHandler;

        public LicenseItemPage(SecurityLicense securityLicense, EventHandler reloadListEventHandler)
        {
            InitializeComponent();

            //Check no. & character limits for UK Server.
            if (UserDefaultsManager.Server == ServerEnum.Uk)
            {
                // Other servers keep whatever length, keyboard and validation the XAML defines;
                // the UK rules add a 16-character cap, numeric keyboard, digit-only behaviour and
                // visible warning.
                LicenceEntry.MaxLength = 16;
                LicenceEntry.Keyboard = Keyboard.Numeric;
                LicenceEntry.Behaviors.Add(new NumericValidationBehavior());
                UKLicenceWarningLabel.IsVisible = true;
            }
            var dialogService = Xamarin.Forms.DependencyService.Get<IDialogService>();
            var compRenService = Xamarin.Forms.DependencyService.Get<ILicenseRenewalService>();
            
            _licenseItemViewModel = new LicenseItemViewModel(securityLicense, dialogService, compRenService);
            // The reload handler is not called here; the view model decides when to invoke it.
            _licenseItemViewModel.ReloadListEventHandler = reloadListEventHandler;
            _licenseItemViewModel.NavigationPopEventHandler = NavigationPop;
            _licenseItemViewModel.ViewAttachmentButtonTapped = new Command(async item =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var fileAttachment = item as ComplianceRenewalAttachment;

                        // A command parameter that is not a ComplianceRenewalAttachment does
                        // nothing.
                        if (fileAttachment == null){return;}

                        // Local attachments use their file path and remote ones their URL, and the
                        // same string decides the file type below.
                        var filePath = fileAttachment.IsLocalFile? fileAttachment.LocalFile.CompleteFilePath : fileAttachment.RemoteAttachment.FileAttachmentURL;
                        var file1Type = FileHelper.GetFileType(filePath, "fileattachments");

                        if (fileAttachment.IsLocalFile && file1Type != FilePreviewerFileType.LocalImage)
                        {
                            /* Xamarin issue for not passing stream : https://github.com/xamarin/Xamarin.Forms/issues/4834
                             * A memory stream can be used as a proxy in these types of cases: */
                            Stream stream = fileAttachment.LocalFile.Stream;
                            // SaveAndView is awaited inside the using block, so the memory copy
                            // stays alive until the viewer call finishes.
                            using (MemoryStream memoryStream = new MemoryStream())
                            {
                                // The source stream is rewound so the copy starts at the first
                                // byte even if it was read before.
                                stream.Position = 0;
                                stream.CopyTo(memoryStream);
                                await DependencyService.Get<IPDFSaveAndOpen>().SaveAndView(fileAttachment.LocalFile.FileName, memoryStream, PDFOpenContext.InApp, filePath, true);
                            }
                        }
                        else
                        {
                            var viewFilePage = new FilePreviewerPage(filePath, false, false, "fileattachments");
                            await Navigation.PushAsync(viewFilePage);
                        }
                    });
                });
            
            BindingContext = _licenseItemViewModel;
        }

        private void NavigationPop(object sender, EventArgs e)
        {
            // PopAsync is not awaited, so CloseEventHandler fires immediately with a null sender,
            // before the pop completes.
            Navigation.PopAsync();
            CloseEventHandler?.Invoke(null, null);
        }

        private void OnTappedText(object sender, EventArgs e)
        {
            // Tapping the date text moves focus to the date picker, which opens it.
            customDatePicker.Focus();
        }
    }
}
