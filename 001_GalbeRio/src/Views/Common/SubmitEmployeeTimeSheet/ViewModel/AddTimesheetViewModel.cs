/*
 * Builds a new timesheet entry for the employee from an EmployeeShiftModel. When the model has a
 * shift, its site and position are copied into the selections and never looked up. Otherwise
 * Initialize loads the employee's sites, the SelectedLocation setter reloads positions for the
 * chosen site, and the first of each is preselected. SaveTimesheetCommand checks that a real site
 * and position are chosen and fills in the ids and note. It leaves the times, break, sending and
 * closing to the base class's SaveTimesheet.
 */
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
    public class AddTimesheetViewModel : TimesheetFormViewModel
    {
        readonly ILocationsService _locationsService;
        readonly ICompanyService _companyService;

        AssignedLocationModel _selectedLocation;
        PositionModel _selectedPosition;
        List<AssignedLocationModel> _locationList = new List<AssignedLocationModel>();
        List<PositionModel> _positions = new List<PositionModel>();

        public EventHandler PopAddPage;

        /// <summary>
        /// Both kinds of entry take their day from the model's start time; the form edits only the
        /// time of day.
        /// </summary>
        public override DateTime Date => EmployeeShiftModel.StartTime.Date;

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
                // This guard stops the constructor's fixed site for a scheduled entry from
                // starting a positions lookup.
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

        public AddTimesheetViewModel(EmployeeShiftModel employeeShiftModel, IDialogService dialogService, ILocationsService locationsService, ICompanyService companyService, ITimesheetService timesheetService)
            : base(employeeShiftModel, employeeShiftModel.StartTime, employeeShiftModel.EndTime, employeeShiftModel.BreakMinutes, dialogService, timesheetService)
        {
            _locationsService = locationsService;
            _companyService = companyService;

            // The first cached entry type is the default, or null when the cache holds none.
            SelectedTimesheetEntryType = TimesheetEntryTypes.FirstOrDefault();
            if (employeeShiftModel.HasShift)
            {
                SelectedLocation = new AssignedLocationModel { LocationId = employeeShiftModel.LocationID, Name = employeeShiftModel.LocationName };
                SelectedPosition = new PositionModel { Id = employeeShiftModel.PositionID, Name = employeeShiftModel.PositionName };
            }
            // Not awaited: it runs on after the constructor returns and ends by raising
            // ShowSaveToolbarButton.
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
                    // Sites are sorted by name. Selecting the first one starts LoadPositions
                    // through the setter, and an empty list leaves the site null, so saving will
                    // warn.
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
                // Yields so that the event below is raised after the constructor has returned,
                // giving the page a chance to attach its handler.
                await Task.Yield();
            }
            // Raised even when loading the sites failed; SaveTimesheetCommand then refuses to save
            // without a site.
            ShowSaveToolbarButton?.Invoke(this, EventArgs.Empty);
        }

        async void LoadPositions(int locationId)
        {
            // The placeholder lets the picker show a loading text. SaveTimesheetCommand checks for
            // it by name to refuse saving while the positions are still loading.
            SelectedPosition = new PositionModel { Name = Constants.TIMESHEET_LOADING_SITE };
            try
            {
                Positions = (await _companyService.GetPositionsByLocationIdAndEmployeeId(locationId, UserDefaultsManager.CurrentUserEmployeeId) ?? new List<PositionModel>())
                    .OrderBy(p => p.Name).ToList();
                // The first position by name, or null when the site has none for this employee.
                SelectedPosition = Positions.FirstOrDefault();
            }
            catch (Exception)
            {
                // A failed lookup clears the choice, so saving shows the no-site message instead
                // of sending an earlier position.
                Positions = new List<PositionModel>();
                SelectedPosition = null;
            }
        }

        public ICommand SaveTimesheetCommand => new Command(async () =>
        {
            // A save already in progress is ignored.
            if (IsBusy)
            {
                return;
            }
            // A missing site or position, or the loading placeholder, stops the save with a
            // message.
            if (SelectedLocation == null || SelectedPosition == null || SelectedPosition.Name == Constants.TIMESHEET_LOADING_SITE)
            {
                await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMESHEET_NO_SITE_MESSAGE, false);
                return;
            }

            // Times and break are not set here; SaveTimesheet adds them from the form before
            // sending.
            var timesheet = new EmployeeTimesheetModel
            {
                EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                PublishedShiftId = EmployeeShiftModel.HasShift ? EmployeeShiftModel.PublishedShiftId : null,
                LocationId = SelectedLocation.LocationId,
                PositionId = SelectedPosition.Id,
                EntryTypeId = SelectedTimesheetEntryType?.Id ?? 0,
                TimeSheetNote = NewNote()
            };
            await SaveTimesheet(timesheet, Constants.ALERTVIEW_TIMESHEET_SUCCESS_CREATE, PopAddPage);
        });
    }
}
