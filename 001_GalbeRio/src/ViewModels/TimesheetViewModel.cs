using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;

namespace GalbeRio.ViewModels
{
    /// <summary>
    /// Manager timesheets for one location and day: loads the entries, their notes and clock
    /// entries, and saves, approves or deletes them. Times picked while editing are written into
    /// the cached timesheet entry, which the approval page saves.
    /// </summary>
    public class TimesheetViewModel : BaseViewModel
    {
        readonly Page _page;
        readonly ITimesheetService _timesheetService;
        TimeSpan _selectedStartTime;
        TimeSpan _selectedEndTime;

        public TimesheetViewModel(Page page)
        {
            _page = page;
            _timesheetService = DependencyService.Get<ITimesheetService>();
        }

        public DateTime DateSelected { get; set; }

        public List<TimesheetEntry> TimeclockEntries { get; private set; }

        public List<TimeSheetNote> TimeSheetNotes { get; set; }

        public TimeSpan SelectedStartTime
        {
            get { return _selectedStartTime; }
            set
            {
                _selectedStartTime = value;
                var entry = CachedData.Instance.GetCachedTimesheetEntry();
                if (entry != null)
                {
                    entry.StartTime = entry.StartTime.Date + value;
                }
                OnPropertyChanged();
            }
        }

        public TimeSpan SelectedEndTime
        {
            get { return _selectedEndTime; }
            set
            {
                _selectedEndTime = value;
                var entry = CachedData.Instance.GetCachedTimesheetEntry();
                if (entry != null)
                {
                    entry.EndTime = entry.EndTime.Date + value;
                }
                OnPropertyChanged();
            }
        }

        public async Task GetTimeclockEntries(int locationId, DateTime startDate)
        {
            IsBusy = true;
            try
            {
                TimeclockEntries = await _timesheetService.GetTimeclockEntries(locationId, startDate);
            }
            catch (Exception)
            {
                TimeclockEntries = new List<TimesheetEntry>();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Blocks until the day's timesheets at the location are loaded; null when the call fails.
        /// </summary>
        public Timesheets GetTimesheets(int locationId)
        {
            IsBusy = true;
            try
            {
                return _timesheetService.GetTimesheets(locationId, DateSelected, DateSelected);
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Break minutes accept digits only.
        /// </summary>
        public bool IsValidInput(string text)
        {
            return Regex.IsMatch(text, "^[0-9]+$");
        }

        public async Task GetTimeSheetNotes(int timeSheetEntryId)
        {
            try
            {
                TimeSheetNotes = await _timesheetService.GetTimeSheetNotes(timeSheetEntryId) ?? new List<TimeSheetNote>();
            }
            catch (Exception)
            {
                TimeSheetNotes = new List<TimeSheetNote>();
            }
        }

        /// <summary>
        /// Blocks until the entry is deleted.
        /// </summary>
        public void DeleteTimesheet(int timesheetId)
        {
            Task.Run(() => _timesheetService.DeleteTimesheet(timesheetId)).Wait();
        }

        /// <summary>
        /// Saves the entry; a first approval also runs pay and service processing for it.
        /// </summary>
        public async Task ExecuteUpdateTimesheet(TimesheetEntry timesheet, bool processPayAndServices)
        {
            IsBusy = true;
            try
            {
                var updated = await _timesheetService.UpdateTimesheet(timesheet);
                var id = updated?.Id ?? timesheet.Id;
                if (processPayAndServices && id.HasValue)
                {
                    await _timesheetService.ProcessTimeSheetsPayAndServices(id.Value);
                }
            }
            catch (Exception)
            {
                await DependencyService.Get<IDialogService>().ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Approves the entry; only an entry approved for the first time goes to pay processing.
        /// </summary>
        public Task UpdateTimesheet(TimesheetEntry timesheet, bool updateExisting)
        {
            return ExecuteUpdateTimesheet(timesheet, !updateExisting);
        }
    }
}
