/*
 * Holds the fields shared by adding and editing a timesheet entry and turns them into the model
 * that is sent. Derived classes supply Date, build an EmployeeTimesheetModel with its ids and
 * note, and then call SaveTimesheet. SaveTimesheet puts the times of day onto Date, moves
 * overnight ends to the next day, sets the break and sends the entry through ITimesheetService. On
 * success it raises ReloadTimesheetPage and then the page-closing handler passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.StaffTimeSheet;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.SubmitEmployeeTimeSheet.ViewModel
{
    /// <summary>
    /// What the employee's add and edit timesheet forms share: type, break, times and note of the
    /// entry on Date, and sending it.
    /// </summary>
    public abstract class TimesheetFormViewModel : BaseViewModel
    {
        protected readonly IDialogService _dialogService;
        protected readonly ITimesheetService _timesheetService;

        TimesheetEntryType _selectedTimesheetEntryType;
        string _selectedBreakMinutes;
        TimeSpan _startTime;
        TimeSpan _endTime;

        /// <summary>
        /// Raised after a save succeeds, before the page is closed.
        /// </summary>
        public EventHandler ReloadTimesheetPage;
        public EventHandler ShowSaveToolbarButton;

        public EmployeeShiftModel EmployeeShiftModel { get; }

        public abstract DateTime Date { get; }

        /// <summary>
        /// Read from the cache once per form; an empty list leaves SelectedTimesheetEntryType null.
        /// </summary>
        public List<TimesheetEntryType> TimesheetEntryTypes { get; } = CachedData.Instance.TimesheetEntryTypes ?? new List<TimesheetEntryType>();

        public TimesheetEntryType SelectedTimesheetEntryType
        {
            get { return _selectedTimesheetEntryType; }
            set { _selectedTimesheetEntryType = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// "0", "15", ... "300" minutes.
        /// </summary>
        public List<BreakMinute> BreakMinutes { get; } = Enumerable.Range(0, 21).Select(i => new BreakMinute { Minute = (i * 15).ToString() }).ToList();

        /// <summary>
        /// Kept as text to match the BreakMinutes items. A starting value that is not a multiple of
        /// 15, such as 20, matches no item but is still the value that gets sent.
        /// </summary>
        public string SelectedBreakMinutes
        {
            get { return _selectedBreakMinutes; }
            set { _selectedBreakMinutes = value; OnPropertyChanged(); }
        }

        public TimeSpan StartTime
        {
            get { return _startTime; }
            set { _startTime = value; OnPropertyChanged(); }
        }

        public TimeSpan EndTime
        {
            get { return _endTime; }
            set { _endTime = value; OnPropertyChanged(); }
        }

        public string Notes { get; set; }

        protected TimesheetFormViewModel(EmployeeShiftModel employeeShiftModel, DateTime startTime, DateTime endTime, int breakMinutes, IDialogService dialogService, ITimesheetService timesheetService)
        {
            _dialogService = dialogService;
            _timesheetService = timesheetService;
            EmployeeShiftModel = employeeShiftModel;
            // Only the time of day is kept; the day comes from Date when saving.
            StartTime = startTime.TimeOfDay;
            EndTime = endTime.TimeOfDay;
            SelectedBreakMinutes = breakMinutes.ToString();
        }

        /// <summary>
        /// The typed note as a new note of the employee, or null when nothing is typed.
        /// </summary>
        protected TimeSheetNote NewNote()
        {
            // Empty or null text gives no note at all.
            if (string.IsNullOrEmpty(Notes))
            {
                return null;
            }
            return new TimeSheetNote
            {
                Note = Notes,
                Source = TimeSheetNoteSource.MobileSubmitTimeSheet,
                CreatedBy = UserDefaultsManager.CurrentUserEmployeeId
            };
        }

        /// <summary>
        /// Sends the entry with the form's times and break; a saved entry reloads the list and
        /// closes the page through popPage.
        /// </summary>
        protected async Task SaveTimesheet(EmployeeTimesheetModel timesheet, string successMessage, EventHandler popPage)
        {
            // Example: StartTime 22:00 and EndTime 06:00 give a start at 22:00 on Date and, after
            // the check below, an end at 06:00 the next day, eight hours later.
            timesheet.StartTime = Date + StartTime;
            timesheet.EndTime = Date + EndTime;
            // An end before the start means the shift runs past midnight.
            if (EndTime < StartTime)
            {
                timesheet.EndTime = timesheet.EndTime.AddDays(1);
            }
            // Null text converts to 0; the value is sent as minutes.
            timesheet.BreakMinutes = Convert.ToInt32(SelectedBreakMinutes);

            IsBusy = true;
            try
            {
                var id = await _timesheetService.AddUpdateEmployeeEntry(timesheet);
                // Cleared before any dialog, so the form is no longer busy while the message
                // shows.
                IsBusy = false;
                // An id of 0 from the service counts as a failed save and leaves the page open.
                if (id == 0)
                {
                    await _dialogService.ShowFailedDisplayAlertView(false);
                    return;
                }
                await _dialogService.ShowDisplayAlertView(string.Empty, successMessage, Constants.ALERTVIEW_OK, false);
                ReloadTimesheetPage?.Invoke(this, EventArgs.Empty);
                // Closing comes last, after the success alert and the reload request.
                popPage?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception)
            {
                // Any error from the service clears the busy state and shows the generic alert;
                // the page stays open.
                IsBusy = false;
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
        }
    }
}
