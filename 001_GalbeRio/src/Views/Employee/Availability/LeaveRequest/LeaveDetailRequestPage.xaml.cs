/*
 * Shows the detail form for a leave request, bound to a view model built from the schedule, leave
 * and dialog services plus the pending leave, date range and change lists passed in. When the view
 * model asks for a list, the page pushes a list page and sends the picked item back into the view
 * model. The view model's pop request, the close tap and the submit tap each close the page by
 * popping the modal stack.
 */
using System;
using System.Collections.Generic;
using GalbeRio.CustomViews;
using GalbeRio.Common.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalbeRio.Views.Employee.Availability.LeaveRequest
{
    public partial class LeaveDetailRequestPage : BaseContentPage
    {
        public LeaveDetailRequestPage(LeaveRequestModel existingPendingLeave,
                                      DateTime startDate, DateTime endDate,
                                      List<LeaveRequestModel> newLeaves, List<LeaveRequestModel> updateLeaves, List<CalendarEventModel> updatedCalendarEventModels)
        {
            // Declared separately so the chained assignment below both sets BindingContext and
            // keeps a typed reference that the event lambdas can use.
            LeaveDetailRequestViewModel viewModel;
            InitializeComponent();
            BindingContext =
                viewModel = new LeaveDetailRequestViewModel(DependencyService.Get<Client.Interfaces.IScheduleService>(),
                                                            DependencyService.Get<Client.Interfaces.IEmployeeLeaveService>(),
                                                            DependencyService.Get<GalbeRio.Common.DependencyService.IDialogService>(),
                                                            existingPendingLeave,
                                                            startDate, endDate, newLeaves, updateLeaves, updatedCalendarEventModels);
            viewModel.NavigateToListEventHandler += (sender, q) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The event argument q is passed unchanged to the list page, which is built
                    // from the view model's LeaveDetail.
                    var listPage = new LeaveRequestDetailListPage(viewModel.LeaveDetail, q);
                    Navigation.PushAsync(listPage);
                    // Each raised event makes a new list page with its own handler. An option
                    // whose Origin is exactly "Managers" sets Manager; any other origin sets
                    // TimeSheetEntryType. Both are built from the option's Id and Name.
                    listPage.ItemSelectedEventHandler += (s, option) =>
                    {
                        if(option.Origin == "Managers")
                        {
                            viewModel.Manager = new EmployeeDto { ID = option.Id, Name = option.Name };
                        }
                        else
                        {
                            viewModel.TimeSheetEntryType = new TimesheetEntryType { Id = option.Id, Name = option.Name };
                        }
                    };
                });
            };

            viewModel.PopPageEventHandler += (sender, q) =>
            {
                Navigation.PopModalAsync();
            };
        }
        public void OnCloseTapped(object s, EventArgs args)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Navigation.PopModalAsync();
            });
        }

        /// <summary>
        /// Only pops the modal page; nothing in this handler reads or submits the form.
        /// </summary>
        void OnSubmitTapped(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }
    }
}
