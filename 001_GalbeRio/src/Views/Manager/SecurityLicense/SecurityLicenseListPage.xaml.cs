using System;
using GalbeRio.Common.DependencyService;
using GalbeRio.CustomViews;
using Xamarin.Forms;

namespace GalbeRio.Views.Manager.SecurityLicense
{
    /// <summary>
    /// A manager's list of the staff security licences, with the status filter shown over the
    /// list from the Filter toolbar button.
    /// </summary>
    public partial class SecurityLicenseListPage : BaseContentPage
    {
        readonly SecurityLicenseListViewModel _viewModel;

        SecurityLicenseStatusFilterContentView _filterView;

        public SecurityLicenseListPage()
        {
            InitializeComponent();
            BindingContext = _viewModel = new SecurityLicenseListViewModel(DependencyService.Get<IDialogService>());
        }

        void Filter_Clicked(object sender, EventArgs e)
        {
            if (_filterView != null)
            {
                return;
            }

            // The filter opens on the statuses last applied.
            _filterView = new SecurityLicenseStatusFilterContentView { ActiveStatuses = _viewModel.StatusFilter, BackgroundColor = Color.White };
            _filterView.ApplyStatusFilter += async (o, statuses) =>
            {
                DismissFilterView();
                await _viewModel.Reload(statuses);
            };
            _filterView.CloseStatusFilter += (o, args) => DismissFilterView();
            ParentContainer.Children.Add(_filterView);
        }

        void DismissFilterView()
        {
            ParentContainer.Children.Remove(_filterView);
            _filterView = null;
        }
    }
}
