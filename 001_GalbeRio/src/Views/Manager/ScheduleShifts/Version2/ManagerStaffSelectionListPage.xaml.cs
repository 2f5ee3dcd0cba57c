using System;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.CustomViews;
using GalbeRio.ViewModels.ManagerSchedule;

namespace GalbeRio.Views.Manager.ScheduleShifts.Version2
{
    /// <summary>
    /// Lists the staff and subcontractors who can take a shift at the site, grouped by the
    /// headings the list view model marks; callers handle the tapped row through MyListView.
    /// </summary>
    public partial class ManagerStaffSelectionListPage : BaseContentPage
    {
        readonly ManagerStaffSelectionListPageViewModel _viewModel;

        public ManagerStaffSelectionListPage(int siteId, int? roleTemplateId, DateTime startShift, int? scheduleShiftId)
        {
            InitializeComponent();

            BindingContext = _viewModel = new ManagerStaffSelectionListPageViewModel(siteId, roleTemplateId, scheduleShiftId, startShift, DependencyService.Get<IScheduleService>(), DependencyService.Get<IDialogService>(), null);
            _viewModel.LoadEmployeesCommand.Execute(null);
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
