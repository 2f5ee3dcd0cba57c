/*
 * Lists the company's active subcontractors: it builds its view model from services found through
 * DependencyService and starts loading as soon as it is constructed.
 */
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.CustomViews;

namespace GalbeRio.Views.Common.Subcontractor
{
    /// <summary>
    /// Subcontractor compliance: each active subcontractor of the company with its master
    /// licences.
    /// </summary>
    public partial class SubcontractorListPage : BaseContentPage
    {
        readonly SubcontractorListViewModel _viewModel;

        public SubcontractorListPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, Constants.BACK_BUTTON_TITLE);
            BindingContext = _viewModel = new SubcontractorListViewModel(DependencyService.Get<ICompanyService>(), DependencyService.Get<IDialogService>());
            // Queued on the main thread, so loading starts after construction has finished and the
            // binding is in place.
            Device.BeginInvokeOnMainThread(async () => await _viewModel.GetSubcontractors());
        }
    }
}
