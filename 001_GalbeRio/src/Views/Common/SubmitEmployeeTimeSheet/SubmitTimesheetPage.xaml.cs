/*
 * Code-behind for a tab view that lists the employee's timesheets for a selected week. It creates
 * the view model with services from the dependency service and clears the list selection after
 * each tap. It subscribes to three view-model events, each pushing an add or edit page on the main
 * thread. Whenever that pushed page raises ReloadTimesheetPage, the load command runs again so the
 * list reflects the saved change. Changing the week sets the view model's date range and reloads,
 * unless a load is already running.
 */
using System;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.StaffTimeSheet;
using GalbeRio.CustomViews;
using GalbeRio.Views.Common.SubmitEmployeeTimeSheet.ViewModel;
using GalbeRio.Views.GenericView.TabbedViewBase;

namespace GalbeRio.Views.Common.SubmitEmployeeTimeSheet
{
    public partial class SubmitTimesheetPage : TabbedBaseContentView
    {
        readonly SubmitTimesheetViewModel _viewModel;

        public SubmitTimesheetPage()
        {
            InitializeComponent();

            BindingContext = _viewModel = new SubmitTimesheetViewModel(
                DependencyService.Get<IDialogService>(),
                DependencyService.Get<ITimesheetService>(),
                DependencyService.Get<ICompanyService>());
            // Resetting SelectedItem keeps the row from staying highlighted and lets the same row
            // be tapped again; taps with no item are ignored.
            timesheetList.ItemTapped += (sender, e) =>
            {
                //clear the selection
                if (e.Item is null)
                    return;

                var listView = sender as ListView;
                if (listView != null)
                    listView.SelectedItem = null;
            };

            ProvideEventHandlers();
        }

        #region Event Handlers Implementations

        void ProvideEventHandlers()
        {
            // Opens the add page for a scheduled shift. The reload handler is attached before the
            // push, so a save on that page refreshes this list.
            _viewModel.ShowAddScheduledTimesheetPage += (s, employeeShiftModel) =>
              {
                  var addPage = new AddTimesheetPage(employeeShiftModel);
                  addPage.ReloadTimesheetPage += (s1, args) => Device.BeginInvokeOnMainThread(async () =>
                  {
                      _viewModel.LoadEmployeeTimesheetCommand.Execute(null);
                  });

                  Device.BeginInvokeOnMainThread(async () =>
                  {
                      await Navigation.PushAsync(addPage);
                  });
              };
            _viewModel.ShowEditTimeSheetPage += (s, employeeShiftModel) =>
            {
                // The edit page receives both the shift model and the timesheet entry it carries.
                var addPage = new EditTimesheetPage(employeeShiftModel, employeeShiftModel.EmployeeTimesheetEntry);
                addPage.ReloadTimesheetPage += (s1, args) => Device.BeginInvokeOnMainThread(async () =>
                {
                    _viewModel.LoadEmployeeTimesheetCommand.Execute(null);
                });

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PushAsync(addPage);
                });
            };
            _viewModel.ShowEditEmployeeTimeSheet += (s, employeeTimesheetModel) =>
            {
                // Passes no shift model, only the timesheet model, for editing an entry reached
                // without a shift.
                var addPage = new EditTimesheetPage(null, employeeTimesheetModel);
                addPage.ReloadTimesheetPage += (s1, args) => Device.BeginInvokeOnMainThread(async () =>
                {
                    _viewModel.LoadEmployeeTimesheetCommand.Execute(null);
                });

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PushAsync(addPage);
                });
            };
        }

        /// <summary>
        /// While a load is in progress, the week change is dropped, and the view model keeps its
        /// previous start and end dates.
        /// </summary>
        void SelectedWeekChanged(object sender, WeekPickerViewCallBackResult result)
        {
            if (_viewModel.IsBusy)
            {
                //Ignore request if the page is still busy
                return;
            }

            // Both dates are set before the load command runs, so the request uses the new week
            // range.
            _viewModel.SelectedStartDate = result.StartWeekDateTime;
            _viewModel.SelectedEndDate = result.EndWeekDateTime;
            _viewModel.LoadEmployeeTimesheetCommand.Execute(null);
        }
        #endregion
    }
}
