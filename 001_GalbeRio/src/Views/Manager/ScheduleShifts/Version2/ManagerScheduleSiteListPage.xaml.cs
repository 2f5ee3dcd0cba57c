using Xamarin.Forms;
using GalbeRio.Client.Services;
using GalbeRio.Common.DependencyService;
using GalbeRio.CustomViews;
using GalbeRio.ViewModels.ManagerSchedule;

namespace GalbeRio.Views.Manager.ScheduleShifts.Version2
{
    /// <summary>
    /// Lists the customer's sites the manager may schedule, page by page; callers handle the
    /// tapped site through MyListView.
    /// </summary>
    public partial class ManagerScheduleSiteListPage : BaseContentPage
    {
        readonly ManagerScheduleSiteListViewModel _viewModel;

        public ManagerScheduleSiteListPage(int customerId)
        {
            InitializeComponent();

            BindingContext = _viewModel = new ManagerScheduleSiteListViewModel(customerId, DependencyService.Get<IPositionService>(), DependencyService.Get<IDialogService>());
            _viewModel.InitialLoad();
        }

        public ListView MyListView
        {
            get
            {
                return ListView;
            }
        }
    }
}
