/*
 * Holds the manager's choices for a new timesheet entry and turns them into an
 * EmployeeTimesheetModel to save. GetEmployeeShiftsByLocationId and GetLocationEmployeePositions
 * must run first. They fill _employees, _positions and _locationId, which GetSelectedStaff,
 * GetSelectedSite and SaveTimesheet combine with the picker indexes. SaveTimesheet checks staff
 * and site, joins DateSelected with the picked times, and reads the entry type from CachedData. It
 * answers with a CustomResponseMessage whether validation fails, the service fails or the save
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;

namespace GalbeRio.ViewModels
{
    /// <summary>
    /// State of the manager's new timesheet form: staff, site, position, type, times, break and
    /// note. The staff and site pickers start with a placeholder when there is more than one
    /// choice, so their indexes are offset by one in that case.
    /// </summary>
    public class TimesheetInfoViewModel : BaseViewModel
    {
        readonly ITimesheetService _timesheetService;
        readonly ICompanyService _companyService;
        List<UserModel> _employees = new List<UserModel>();
        List<PositionModel> _positions = new List<PositionModel>();
        /// <summary>
        /// Set only by GetEmployeeShiftsByLocationId and sent as the location on save, so it stays
        /// 0 if staff were never loaded.
        /// </summary>
        int _locationId;
        int _selectedStaffIndex;
        int _selectedPositionIndex;
        int _selectedTypeIndex;
        int _selectedBreakMinsIndex;
        TimeSpan _selectedStartTime;
        TimeSpan _selectedEndTime;
        /// <summary>
        /// Optional. When it is unset, the save sends a null sub-position id and name.
        /// </summary>
        SitePosition _selectedSitePosition;

        /// <summary>
        /// Raised when the position row is tapped, so the page can open the position list.
        /// </summary>
        public EventHandler PositionSelectionTappedEventHandler;

        public TimesheetInfoViewModel()
        {
            _timesheetService = DependencyService.Get<ITimesheetService>();
            _companyService = DependencyService.Get<ICompanyService>();
        }

        public DateTime DateSelected { get; set; }

        public string Notes { get; set; }

        public int SelectedStaffIndex
        {
            get { return _selectedStaffIndex; }
            set { _selectedStaffIndex = value; OnPropertyChanged(); }
        }

        public int SelectedPositionIndex
        {
            get { return _selectedPositionIndex; }
            set
            {
                // A new site clears the position chosen for the old one.
                if (_selectedPositionIndex != value)
                {
                    // Only an index that actually changes clears the position; setting the same
                    // index again keeps it.
                    SelectedSitePosition = null;
                }
                _selectedPositionIndex = value;
                OnPropertyChanged();
            }
        }

        public int SelectedTypeIndex
        {
            get { return _selectedTypeIndex; }
            set { _selectedTypeIndex = value; OnPropertyChanged(); }
        }

        public int SelectedBreakMinsIndex
        {
            get { return _selectedBreakMinsIndex; }
            set { _selectedBreakMinsIndex = value; OnPropertyChanged(); }
        }

        public TimeSpan SelectedStartTime
        {
            get { return _selectedStartTime; }
            set { _selectedStartTime = value; OnPropertyChanged(); }
        }

        public TimeSpan SelectedEndTime
        {
            get { return _selectedEndTime; }
            set { _selectedEndTime = value; OnPropertyChanged(); }
        }

        public SitePosition SelectedSitePosition
        {
            get { return _selectedSitePosition; }
            set
            {
                _selectedSitePosition = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(SelectedSitePositionDisplayText));
            }
        }

        public string SelectedSitePositionDisplayText => SelectedSitePosition?.Name ?? "Select Position";

        /// <summary>
        /// Blocks until the staff of the location are loaded.
        /// </summary>
        public List<UserModel> GetEmployeeShiftsByLocationId(int locationId)
        {
            _locationId = locationId;
            try
            {
                // Task.Run with .Result blocks the calling thread until the call ends. Any failure
                // leaves an empty staff list. _locationId is already set even when the load fails.
                _employees = Task.Run(() => _companyService.GetEmployeesByLocationId(locationId)).Result ?? new List<UserModel>();
            }
            catch (Exception)
            {
                _employees = new List<UserModel>();
            }
            return _employees;
        }

        /// <summary>
        /// Blocks until the sites of the location are loaded, ordered by name.
        /// </summary>
        public List<PositionModel> GetLocationEmployeePositions(int locationId)
        {
            try
            {
                var positions = Task.Run(() => _companyService.GetPositionsByLocationId(locationId)).Result ?? new List<PositionModel>();
                // GetSelectedSite indexes into this sorted list, so the picker has to be filled
                // from the list returned here, not from the raw service order.
                _positions = positions.OrderBy(p => p.Name).ToList();
            }
            catch (Exception)
            {
                _positions = new List<PositionModel>();
            }
            return _positions;
        }

        /// <summary>
        /// "0", "15", ... "300": a picker index i means i * 15 minutes.
        /// </summary>
        public List<string> GetBreakMinutesOptions()
        {
            // Range(0, 21) gives 21 options from 0 to 300. For example, index 3 is "45".
            return Enumerable.Range(0, 21).Select(i => (i * 15).ToString()).ToList();
        }

        public PositionModel GetSelectedSite()
        {
            // With several sites, index 0 is the placeholder. For example, with three sites, index
            // 0 maps to -1 and gives null, and index 2 gives the second site. With one site there
            // is no placeholder and index 0 is that site.
            var index = _positions.Count > 1 ? SelectedPositionIndex - 1 : SelectedPositionIndex;
            return index >= 0 && index < _positions.Count ? _positions[index] : null;
        }

        UserModel GetSelectedStaff()
        {
            // Same placeholder offset as sites. With no staff loaded, any index gives null, which
            // SaveTimesheet reports as "Staff is required".
            var index = _employees.Count > 1 ? SelectedStaffIndex - 1 : SelectedStaffIndex;
            return index >= 0 && index < _employees.Count ? _employees[index] : null;
        }

        /// <summary>
        /// Saves the entry. The response content is empty or "OK" on success, otherwise the
        /// message to show.
        /// </summary>
        public async Task<CustomResponseMessage> SaveTimesheet()
        {
            var staff = GetSelectedStaff();
            if (staff == null)
            {
                return new CustomResponseMessage { Content = "Staff is required" };
            }
            var site = GetSelectedSite();
            if (site == null)
            {
                return new CustomResponseMessage { Content = Constants.ALERTVIEW_TIMESHEET_NO_SITE_MESSAGE };
            }

            // The type picker has no placeholder, so its index maps straight onto the cached entry
            // types.
            var entryType = CachedData.Instance.TimesheetEntryTypes[SelectedTypeIndex];
            // Both times are laid on the picked day's midnight, so any time part of DateSelected
            // is dropped.
            var startTime = DateSelected.Date + SelectedStartTime;
            var endTime = DateSelected.Date + SelectedEndTime;
            // An end before the start means the shift runs past midnight.
            if (endTime < startTime)
            {
                // For example, start 22:00 and end 06:00 give an end earlier than the start, so
                // the end moves to 06:00 the next day, an 8-hour shift. Equal times are left as
                // they are.
                endTime = endTime.AddDays(1);
            }
            // The break index is turned back into minutes through the same option list; index 3
            // becomes 45.
            var timesheet = new EmployeeTimesheetModel
            {
                EmployeeId = staff.Id,
                LocationId = _locationId,
                PositionId = site.Id,
                SitePositionId = SelectedSitePosition?.SitePositionId,
                SitePositionName = SelectedSitePosition?.Name,
                StartTime = startTime,
                EndTime = endTime,
                BreakMinutes = Convert.ToInt32(GetBreakMinutesOptions()[SelectedBreakMinsIndex]),
                EntryTypeId = entryType.Id,
                TimesheetEntryType = entryType.Id
            };
            // A null or empty note sends no note object.
            if (!string.IsNullOrEmpty(Notes))
            {
                timesheet.TimeSheetNote = new TimeSheetNote
                {
                    Note = Notes,
                    Source = TimeSheetNoteSource.MobileApproveTimeSheet,
                    CreatedBy = UserDefaultsManager.CurrentUserEmployeeId
                };
            }

            IsBusy = true;
            try
            {
                // The service's reply is returned unchanged for the caller to read as success or a
                // message.
                return await _timesheetService.SaveTimesheet(timesheet);
            }
            catch (Exception)
            {
                // Any service failure becomes the generic failure message, so callers need no
                // exception handling.
                return new CustomResponseMessage { Content = Constants.ALERTVIEW_FAILED_MESSAGE };
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
