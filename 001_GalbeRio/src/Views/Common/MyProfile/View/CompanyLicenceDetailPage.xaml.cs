/*
 * Shows a company's licence details and lets the user open the licence's attached file. The
 * constructor gets the company and dialog services from the dependency service and binds a
 * CompanyLicenceViewModel built from them. The attachment tap handler reads the licence detail
 * that the view model holds and pushes a FilePreviewerPage for its attachment URL.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.CustomViews;

using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;

using GalbeRio.Views.Common.MyProfile.ViewModel;

namespace GalbeRio.Views.Common.MyProfile.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompanyLicenceDetailPage : BaseContentPage
    {
        /// <summary>
        /// The tap handler reads the loaded licence detail from here, so the view model is kept
        /// besides being set as BindingContext.
        /// </summary>
        CompanyLicenceViewModel _viewModel;

        public CompanyLicenceDetailPage()
        {
            InitializeComponent();

            var companyService = Xamarin.Forms.DependencyService.Get<ICompanyService>();
            var dialogService = DependencyService.Get<IDialogService>();
            BindingContext = _viewModel = new CompanyLicenceViewModel(companyService, dialogService);
        }

        void ViewAttachmentButton_Tapped(object sender, EventArgs e)
        {
            // The whole chain from CompanyLicenseDetail down to MasterLicenseAttachment must
            // already be populated when the button is tapped.
            var filePreviewePage = new FilePreviewerPage(_viewModel.CompanyLicenseDetail.MasterLicenseAttachment.FileAttachmentURL, false, false, "fileattachments");
            Navigation.PushAsync(filePreviewePage);
        }
    }
}
