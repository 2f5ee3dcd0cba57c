/*
 * Holds the state behind the leave request page: the reason, the leave type, the date range, the
 * lists of new and updated leaves and calendar events, and the managers to notify. When an
 * existing pending leave is passed in, its reason, managers and entry type replace the defaults;
 * otherwise the type defaults to Unpaid and the manager list is empty. SaveCommand runs
 * SaveLeaveRequestAsync on the main thread. That method disables the page's Save button, closes
 * the modal and reports success or error on the page's AvailabilityPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.Models;
using GalbeRio.CustomNavigationService;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;

namespace GalbeRio
{
    public class LeaveRequestViewModel : OldBaseViewModel
    {
        /// <summary>
        /// These names are the binding paths LeaveRequestPage uses, so they must match the Reason
        /// and SaveCommand property names.
        /// </summary>
        public const string ReasonPropertyName = "Reason";
        public const string SaveCommandPropertyName = "SaveCommand";
        string reason = string.Empty;
        Command _saveCommand;

        LeaveRequestPage page;

        private INavigationService _navigationService;

        public string Reason
        {
            get
            {
                return reason;
            }
            set
            {
                SetProperty(ref reason, value, ReasonPropertyName);
            }
        }

        /// <summary>
        /// LeaveType is a plain auto-property with no change notification, which is why the page
        /// recolours its own buttons after setting it.
        /// </summary>
        public TimesheetEntryType LeaveType { get; set; }

        public DateTime startDate { get; set; }
        public DateTime endDate { get; set; }
        public List<LeaveRequestModel> newLeaves { get; set; }
        public List<CalendarEventModel> updatedCalendarEventModels { get; set; }
        public List<LeaveRequestModel> updateLeaves { get; set; }
        public List<EmployeeDto> selectedManagers { get; set; }

        public Command SaveCommand
        {
            get
            {
                // The command is created on first access and then reused, so every read returns
                // the same instance.
                return _saveCommand ?? (_saveCommand = new Command(() =>
                {
                    // The Command action is synchronous, so the async save is queued on the main
                    // thread without being awaited. The save touches btnSave and navigation.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await SaveLeaveRequestAsync();
                    });
                }));
            }
        }

        public LeaveRequestViewModel(LeaveRequestPage page, LeaveRequestModel existingPendingLeave, DateTime startDate, DateTime endDate, List<LeaveRequestModel> newLeaves, List<LeaveRequestModel> updateLeaves, List<CalendarEventModel> updatedCalendarEventModels, INavigationService navigationService)
        {
            _navigationService = navigationService;

            Title = "Leave Request";
            this.page = page;
            this.newLeaves = newLeaves;
            this.updatedCalendarEventModels = updatedCalendarEventModels;
            this.updateLeaves = updateLeaves;
            this.startDate = startDate;
            this.endDate = endDate;
            selectedManagers = new List<EmployeeDto>();
            // Unpaid is the default type unless an existing pending leave overrides it below.
            LeaveType = CachedData.Instance.LeaveTypes.Where(l => l.Id == (int)LeaveTypeKind.Unpaid).FirstOrDefault();

            if (existingPendingLeave != null)
            {
                // A null or empty reason becomes "", so the editor never receives null.
                Reason = string.IsNullOrEmpty(existingPendingLeave.TimeOffRequest.Reason) ? "" : existingPendingLeave.TimeOffRequest.Reason;
                // A null manager list becomes an empty list, so the Count in
                // getSelectManagerButtonText stays valid.
                selectedManagers = existingPendingLeave.TimeOffRequest.AssignedManagers == null ? new List<EmployeeDto>() : existingPendingLeave.TimeOffRequest.AssignedManagers;
                LeaveType = CachedData.Instance.LeaveTypes.Where(l => l.Id == existingPendingLeave.TimeSheetEntryTypeID).FirstOrDefault();
            }
        }

        /// <summary>
        /// For example, two selected managers give "2 Manager/s".
        /// </summary>
        public string getSelectManagerButtonText() => string.Format("{0} Manager/s", selectedManagers.Count);

        async Task SaveLeaveRequestAsync()
        {
            var _scheduleService = DependencyService.Get<IScheduleService>();
            try
            {
                IsBusy = true;
                // Disabling Save while busy blocks a second tap from starting another save.
                page.btnSave.IsEnabled = false;

                // The modal is popped before the notification is shown, so the message appears on
                // AvailabilityPage underneath. Both the success path and the error path pop it.
                await _navigationService.PopModalAsync();
                page.AvailabilityPage.ShowNotif(NotificationType.Success, "Successfully updated date availability", 2);
            }
            catch (Exception ex)
            {
                await _navigationService.PopModalAsync();
                page.AvailabilityPage.ShowNotif(NotificationType.Error, "Error", 2);
            }
            finally
            {
                // Busy state and the button are restored whether the save succeeded or failed.
                IsBusy = false;
                page.btnSave.IsEnabled = true;
            }
        }
    }
}
