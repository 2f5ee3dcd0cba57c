/*
 * Shows the team's schedule for one week. The view model is built with the employee service
 * resolved from DependencyService. Each week picked in the week picker sets the week range and
 * reloads the schedule.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GalbeRio.ViewModels;
using GalbeRio.Common.Models;
using Akavache;
using GalbeRio.Client.Interfaces;
using GalbeRio.CustomViews;

namespace GalbeRio.Views.Employee.TeamSchedule
{
    public partial class TeamSchedulePage : BaseContentPage
    {
        private readonly TeamScheduleViewModel _viewModel;

        public TeamSchedulePage()
        {
            InitializeComponent();

            var employeeService = DependencyService.Get<IEmployeeService>();

            BindingContext = _viewModel = new TeamScheduleViewModel(employeeService);

            scheduleList.ItemTapped += (sender, e) =>
            {
                if (e.Item == null)
                    return;

                // Clears the selection so the tapped row does not stay highlighted.
                if (sender is ListView lv) lv.SelectedItem = null;
            };
        }

        void SelectedWeekChanged(object sender, WeekPickerViewCallBackResult result)
        {
            // The dates are set before the command runs, so the load uses the new week, with the
            // selected day reset to the week's start.
            _viewModel.SelectedStartDate = result.StartWeekDateTime;
            _viewModel.SelectedEndDate = result.EndWeekDateTime;
            _viewModel.SelectedDate = result.StartWeekDateTime;
            _viewModel.LoadTeamScheduleCommand.Execute(null);
        }
    }
}
