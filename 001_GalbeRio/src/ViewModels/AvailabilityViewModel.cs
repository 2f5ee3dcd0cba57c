/*
 * Wraps the availability service for a page. GetAvailability turns a start and end date into a
 * period request and returns the availabilities and leave. UpdateAvailability sends edited
 * calendar events and leave together with the managers held in selectedManagers. Both calls set
 * IsBusy for their whole length and clear it in a finally block, so the busy indicator drops on
 * success and on failure. Callers fill selectedManagers before calling UpdateAvailability, since
 * that list object goes into the request as it is at that moment.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.Models;

namespace GalbeRio.ViewModels
{
    /// <summary>
    /// Reads the employee's availability and leave for a period and sends availability changes,
    /// together with the reason and the managers to notify.
    /// </summary>
    public class AvailabilityViewModel : BaseViewModel
    {
        readonly Page _page;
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
        /// Starts empty. The list object itself, not a copy, goes into each update request as
        /// ManagersToBeNotified.
        /// </summary>
        public List<EmployeeDto> selectedManagers { get; set; }

        public AvailabilityViewModel(Page page, IAvailabilityService availabilityService)
        {
            _page = page;
            _availabilityService = availabilityService;
            selectedManagers = new List<EmployeeDto>();
        }

        /// <summary>
        /// For example two selected managers give "2 Manager/s".
        /// </summary>
        public string getSelectManagerButtonText() => string.Format("{0} Manager/s", selectedManagers.Count);

        /// <summary>
        /// Availabilities and leave between the two dates; an empty model when the call fails.
        /// </summary>
        public async Task<AvailabilitiesModel> GetAvailability(DateTime startTime, DateTime endTime)
        {
            IsBusy = true;
            try
            {
                // A null reply from the service becomes an empty model. With the catch below,
                // callers never get null from this method.
                return await _availabilityService.GetAvailability(new PeriodRequestModel
                {
                    StartTime = startTime,
                    EndTime = endTime
                }) ?? new AvailabilitiesModel();
            }
            catch (Exception)
            {
                // Any failure, including a lost connection, is swallowed here and looks to the
                // caller like a period with no data.
                return new AvailabilitiesModel();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Unlike GetAvailability, this method catches no failures: they reach the caller after
        /// IsBusy is cleared. A null updatedLeaves is sent as an empty list, while events is sent
        /// as given.
        /// </summary>
        public async Task UpdateAvailability(DateTime startTime, DateTime endTime, List<CalendarEventModel> events, List<LeaveRequestModel> updatedLeaves)
        {
            IsBusy = true;
            try
            {
                await _availabilityService.UpdateAvailability(new UpdateAvailabilityRequestModel
                {
                    StartTime = startTime,
                    EndTime = endTime,
                    Events = events,
                    UpdatedLeaves = updatedLeaves ?? new List<LeaveRequestModel>(),
                    ManagersToBeNotified = selectedManagers
                });
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
