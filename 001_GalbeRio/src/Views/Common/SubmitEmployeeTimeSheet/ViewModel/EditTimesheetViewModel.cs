using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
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
    /// Changes the times, break, type and note of a submitted timesheet entry; its site and
    /// position stay as submitted.
    /// </summary>
    public class EditTimesheetViewModel : BaseViewModel
    {
        readonly IDialogService _dialogService;
        readonly ITimesheetService _timesheetService;
        readonly EmployeeTimesheetModel _employeeTimesheetModel;

        TimesheetEntryType _selectedTimesheetEntryType;
        string _selectedBreakMinutes;
        TimeSpan _startTime;
        TimeSpan _endTime;

        public EventHandler ReloadTimesheetPage;
        public EventHandler PopEditPage;
        public EventHandler ShowSaveToolbarButton;

        public EmployeeShiftModel EmployeeShiftModel { get; }

        public DateTime Date => _employeeTimesheetModel.StartTime.Date;

        public string LocationName => _employeeTimesheetModel.LocationName ?? EmployeeShiftModel?.LocationName;

        public string PositionName => _employeeTimesheetModel.PositionName ?? EmployeeShiftModel?.PositionName;

        public List<TimesheetEntryType> TimesheetEntryTypes { get; }

        public TimesheetEntryType SelectedTimesheetEntryType
        {
            get { return _selectedTimesheetEntryType; }
            set { _selectedTimesheetEntryType = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// "0", "15", ... "300" minutes.
        /// </summary>
        public List<BreakMinute> BreakMinutes { get; } = Enumerable.Range(0, 21).Select(i => new BreakMinute { Minute = (i * 15).ToString() }).ToList();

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

        public EditTimesheetViewModel(EmployeeTimesheetModel employeeTimesheetModel, EmployeeShiftModel employeeShiftModel, IDialogService dialogService,
                                      ILocationsService locationsService, ICompanyService companyService, ITimesheetService timesheetService)
        {
            _dialogService = dialogService;
            _timesheetService = timesheetService;
            _employeeTimesheetModel = employeeTimesheetModel;
            EmployeeShiftModel = employeeShiftModel;

            StartTime = employeeTimesheetModel.StartTime.TimeOfDay;
            EndTime = employeeTimesheetModel.EndTime.TimeOfDay;
            SelectedBreakMinutes = employeeTimesheetModel.BreakMinutes.ToString();
            TimesheetEntryTypes = CachedData.Instance.TimesheetEntryTypes ?? new List<TimesheetEntryType>();
            SelectedTimesheetEntryType = TimesheetEntryTypes.FirstOrDefault(t => t.Id == employeeTimesheetModel.EntryTypeId) ?? TimesheetEntryTypes.FirstOrDefault();
            Notes = employeeTimesheetModel.GetUserNotesDisplay;
            Initialize();
        }

        /// <summary>
        /// Saving is offered once the page has attached its handlers.
        /// </summary>
        async void Initialize()
        {
            await Task.Yield();
            ShowSaveToolbarButton?.Invoke(this, EventArgs.Empty);
        }

        public ICommand SaveTimesheetCommand => new Command(async () =>
        {
            if (IsBusy)
            {
                return;
            }
            var timesheet = new EmployeeTimesheetModel
            {
                Id = _employeeTimesheetModel.Id,
                EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                PublishedShiftId = _employeeTimesheetModel.PublishedShiftId,
                LocationId = _employeeTimesheetModel.LocationId,
                PositionId = _employeeTimesheetModel.PositionId,
                SitePositionId = _employeeTimesheetModel.SitePositionId,
                StartTime = Date + StartTime,
                EndTime = Date + EndTime,
                BreakMinutes = Convert.ToInt32(SelectedBreakMinutes),
                EntryTypeId = SelectedTimesheetEntryType?.Id ?? _employeeTimesheetModel.EntryTypeId
            };
            // An end before the start means the shift runs past midnight.
            if (EndTime < StartTime)
            {
                timesheet.EndTime = timesheet.EndTime.AddDays(1);
            }
            // The employee's own note is changed in place; typed text becomes a new note only
            // when there is none.
            var note = _employeeTimesheetModel.GetUserNotes;
            if (note != null)
            {
                note.Note = Notes ?? string.Empty;
                timesheet.TimeSheetNote = note;
            }
            else if (!string.IsNullOrEmpty(Notes))
            {
                timesheet.TimeSheetNote = new TimeSheetNote
                {
                    Note = Notes,
                    Source = TimeSheetNoteSource.MobileSubmitTimeSheet,
                    CreatedBy = UserDefaultsManager.CurrentUserEmployeeId
                };
            }

            IsBusy = true;
            try
            {
                var id = await _timesheetService.AddUpdateEmployeeEntry(timesheet);
                IsBusy = false;
                if (id == 0)
                {
                    await _dialogService.ShowFailedDisplayAlertView(false);
                    return;
                }
                await _dialogService.ShowDisplayAlertView(string.Empty, Constants.ALERTVIEW_TIMESHEET_SUCCESS_EDIT, Constants.ALERTVIEW_OK, false);
                ReloadTimesheetPage?.Invoke(this, EventArgs.Empty);
                PopEditPage?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception)
            {
                IsBusy = false;
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
        });
    }
}
