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
    /// New timesheet entry of the employee, either for a scheduled shift (site and position fixed
    /// by the shift) or unscheduled (site and position chosen here).
    /// </summary>
    public class AddTimesheetViewModel : BaseViewModel
    {
        readonly IDialogService _dialogService;
        readonly ILocationsService _locationsService;
        readonly ICompanyService _companyService;
        readonly ITimesheetService _timesheetService;

        AssignedLocationModel _selectedLocation;
        PositionModel _selectedPosition;
        TimesheetEntryType _selectedTimesheetEntryType;
        string _selectedBreakMinutes;
        TimeSpan _startTime;
        TimeSpan _endTime;
        List<AssignedLocationModel> _locationList = new List<AssignedLocationModel>();
        List<PositionModel> _positions = new List<PositionModel>();

        public EventHandler ReloadTimesheetPage;
        public EventHandler PopAddPage;
        public EventHandler ShowSaveToolbarButton;

        public EmployeeShiftModel EmployeeShiftModel { get; }

        public DateTime Date => EmployeeShiftModel.StartTime.Date;

        public List<AssignedLocationModel> LocationList
        {
            get { return _locationList; }
            set { _locationList = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// A new site reloads its positions; the position shows a loading text meanwhile.
        /// </summary>
        public AssignedLocationModel SelectedLocation
        {
            get { return _selectedLocation; }
            set
            {
                _selectedLocation = value;
                OnPropertyChanged();
                if (value != null && !EmployeeShiftModel.HasShift)
                {
                    LoadPositions(value.LocationId);
                }
            }
        }

        public List<PositionModel> Positions
        {
            get { return _positions; }
            set { _positions = value; OnPropertyChanged(); }
        }

        public PositionModel SelectedPosition
        {
            get { return _selectedPosition; }
            set { _selectedPosition = value; OnPropertyChanged(); }
        }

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

        public AddTimesheetViewModel(EmployeeShiftModel employeeShiftModel, IDialogService dialogService, ILocationsService locationsService, ICompanyService companyService, ITimesheetService timesheetService)
        {
            _dialogService = dialogService;
            _locationsService = locationsService;
            _companyService = companyService;
            _timesheetService = timesheetService;

            EmployeeShiftModel = employeeShiftModel;
            StartTime = employeeShiftModel.StartTime.TimeOfDay;
            EndTime = employeeShiftModel.EndTime.TimeOfDay;
            SelectedBreakMinutes = employeeShiftModel.BreakMinutes.ToString();
            TimesheetEntryTypes = CachedData.Instance.TimesheetEntryTypes ?? new List<TimesheetEntryType>();
            SelectedTimesheetEntryType = TimesheetEntryTypes.FirstOrDefault();
            if (employeeShiftModel.HasShift)
            {
                SelectedLocation = new AssignedLocationModel { LocationId = employeeShiftModel.LocationID, Name = employeeShiftModel.LocationName };
                SelectedPosition = new PositionModel { Id = employeeShiftModel.PositionID, Name = employeeShiftModel.PositionName };
            }
            Initialize();
        }

        /// <summary>
        /// An unscheduled entry first needs the employee's sites; saving is offered once they are
        /// loaded.
        /// </summary>
        async void Initialize()
        {
            if (!EmployeeShiftModel.HasShift)
            {
                IsBusy = true;
                try
                {
                    LocationList = (await _locationsService.GetLocationsForEmployee() ?? new List<AssignedLocationModel>()).OrderBy(l => l.Name).ToList();
                    SelectedLocation = LocationList.FirstOrDefault();
                }
                catch (Exception)
                {
                    await _dialogService.ShowFailedDisplayAlertView(false);
                }
                finally
                {
                    IsBusy = false;
                }
            }
            else
            {
                await Task.Yield();
            }
            ShowSaveToolbarButton?.Invoke(this, EventArgs.Empty);
        }

        async void LoadPositions(int locationId)
        {
            SelectedPosition = new PositionModel { Name = Constants.TIMESHEET_LOADING_SITE };
            try
            {
                Positions = (await _companyService.GetPositionsByLocationIdAndEmployeeId(locationId, UserDefaultsManager.CurrentUserEmployeeId) ?? new List<PositionModel>())
                    .OrderBy(p => p.Name).ToList();
                SelectedPosition = Positions.FirstOrDefault();
            }
            catch (Exception)
            {
                Positions = new List<PositionModel>();
                SelectedPosition = null;
            }
        }

        public ICommand SaveTimesheetCommand => new Command(async () =>
        {
            if (IsBusy)
            {
                return;
            }
            if (SelectedLocation == null || SelectedPosition == null || SelectedPosition.Name == Constants.TIMESHEET_LOADING_SITE)
            {
                await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMESHEET_NO_SITE_MESSAGE, false);
                return;
            }

            var timesheet = new EmployeeTimesheetModel
            {
                EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                PublishedShiftId = EmployeeShiftModel.HasShift ? EmployeeShiftModel.PublishedShiftId : null,
                LocationId = SelectedLocation.LocationId,
                PositionId = SelectedPosition.Id,
                StartTime = Date + StartTime,
                EndTime = Date + EndTime,
                BreakMinutes = Convert.ToInt32(SelectedBreakMinutes),
                EntryTypeId = SelectedTimesheetEntryType?.Id ?? 0
            };
            // An end before the start means the shift runs past midnight.
            if (EndTime < StartTime)
            {
                timesheet.EndTime = timesheet.EndTime.AddDays(1);
            }
            if (!string.IsNullOrEmpty(Notes))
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
                await _dialogService.ShowDisplayAlertView(string.Empty, Constants.ALERTVIEW_TIMESHEET_SUCCESS_CREATE, Constants.ALERTVIEW_OK, false);
                ReloadTimesheetPage?.Invoke(this, EventArgs.Empty);
                PopAddPage?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception)
            {
                IsBusy = false;
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
        });
    }
}
