/*
 * Builds an unavailable-days request from the days chosen on the calendar and sends it through the
 * availability service. The page, date range, chosen days and changed leaves come in through the
 * constructor, and the service comes from the Xamarin.Forms dependency service. The save command
 * stamps every chosen day with the typed reason and the cached managers, then posts one update for
 * the whole range. On success it closes the modal and shows a notice on the page it came from; on
 * any exception the modal stays open and shows an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using GalbeRio.CustomNavigationService;
using GalbeRio.Helpers;
using GalbeRio.Views.Employee.Availability;

namespace GalbeRio.ViewModels
{
    /// <summary>
    /// Sends the chosen days as unavailable with the typed reason, then closes the request page
    /// and reports the result on the availability page.
    /// </summary>
    public class UnavailableRequestViewModel : BaseViewModel
    {
        /// <summary>
        /// The request page itself: failures are shown on it, while the success notice goes to its
        /// SourcePage, because this page is closing by then.
        /// </summary>
        readonly UnavailableRequestPage _page;
        readonly DateTime _startDate;
        readonly DateTime _endDate;
        readonly List<CalendarEventModel> _selectedDates;
        readonly List<LeaveRequestModel> _updatedLeaves;
        readonly INavigationService _navigationService;
        readonly IAvailabilityService _availabilityService;
        string _reason = string.Empty;

        public string Reason
        {
            get { return _reason; }
            set
            {
                _reason = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Managers picked on the page; they are sent once as ManagersToBeNotified, apart from the
        /// AssignedManagers set on each day.
        /// </summary>
        public List<EmployeeDto> selectedManagers { get; set; }

        public UnavailableRequestViewModel(UnavailableRequestPage page, DateTime startDate, DateTime endDate, List<CalendarEventModel> selectedDates, List<LeaveRequestModel> updatedLeaves, INavigationService navigationService)
        {
            _page = page;
            _startDate = startDate;
            _endDate = endDate;
            _selectedDates = selectedDates;
            _updatedLeaves = updatedLeaves;
            _navigationService = navigationService;
            _availabilityService = DependencyService.Get<IAvailabilityService>();
            selectedManagers = new List<EmployeeDto>();
        }

        /// <summary>
        /// Label for the manager picker button, e.g. two picked managers give "2 Manager/s".
        /// </summary>
        public string getSelectManagerButtonText() => string.Format("{0} Manager/s", selectedManagers.Count);

        public ICommand SaveCommand => new Command(async () =>
        {
            // A second tap while the update is running does nothing, so one tap sends one update.
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                // Every day carries the same reason and all the company's managers, as the partly
                // unavailable request does.
                foreach (var calendarEvent in _selectedDates)
                {
                    calendarEvent.TimeOffRequest = new TimeOffRequest
                    {
                        AssignedManagers = CachedData.Instance.ManagerList.ToList(),
                        Reason = Reason
                    };
                }
                await _availabilityService.UpdateAvailability(new UpdateAvailabilityRequestModel
                {
                    StartTime = _startDate,
                    EndTime = _endDate,
                    Events = _selectedDates,
                    UpdatedLeaves = _updatedLeaves ?? new List<LeaveRequestModel>(),
                    ManagersToBeNotified = selectedManagers
                });
                // Busy is cleared before the modal is popped; if the pop throws, the catch below
                // also clears it and shows the error.
                IsBusy = false;
                await _navigationService.PopModalAsync();
                _page.SourcePage.ShowNotif(NotificationType.Success, "Successfully updated date availability", 2);
            }
            catch (Exception)
            {
                IsBusy = false;
                _page.ShowNotif(NotificationType.Error, Constants.ALERTVIEW_FAILED_MESSAGE, 2);
            }
        });
    }
}
