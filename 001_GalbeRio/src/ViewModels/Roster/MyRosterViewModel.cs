/*
 * Shows the signed-in employee's roster shifts for one week and lets them confirm, reject or add a
 * note to a shift. SelectedStartDate is the week start, SelectedEndDate follows from it, and
 * LoadShiftsCommand fetches that range sorted by start time; the constructor sets the current week
 * and starts the load at once. Each request sets RequestType before IsBusy so LoadingMessage
 * describes the running work, and the shared IsBusy flag makes the commands ignore taps meanwhile.
 * Confirming or rejecting one shift goes through UpdateShiftConfirmation and then ReloadShift,
 * which swaps in just that shift; confirming all reloads the whole week.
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
using GalbeRio.Helpers;

namespace GalbeRio.ViewModels.Roster
{
    /// <summary>
    /// The employee's own shifts for the selected week: confirming or rejecting them, one at a time
    /// or all at once, and adding a note to a finished shift.
    /// </summary>
    public class MyRosterViewModel : BaseViewModel
    {
        readonly IEmployeeService _employeeService;
        readonly ITimeClockService _timeClockService;
        readonly IDialogService _dialogService;
        /// <summary>
        /// Chooses which text LoadingMessage shows while IsBusy is set.
        /// </summary>
        MyRosterRequestType _requestType;
        List<ScheduleShift> _shifts = new List<ScheduleShift>();
        DateTime _selectedStartDate;

        /// <summary>
        /// Raised with the shift whose note the page should ask for.
        /// </summary>
        public EventHandler<ScheduleShift> AddNotesEventHandler;

        public MyRosterRequestType RequestType
        {
            get { return _requestType; }
            set
            {
                _requestType = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(LoadingMessage));
            }
        }

        public string LoadingMessage
        {
            get
            {
                // GettingInformation, used by the week load, has no case of its own and falls to
                // the default.
                switch (RequestType)
                {
                    case MyRosterRequestType.GettingSingleShift:
                        return Constants.LOADING_MYROSTER_GET_SHIFT;
                    case MyRosterRequestType.ConfirmShift:
                        return Constants.LOADING_MYROSTER_CONFIRM_SHIFT;
                    case MyRosterRequestType.RejectShift:
                        return Constants.LOADING_MYROSTER_REJECT_SHIFT;
                    case MyRosterRequestType.ConfirmAllShift:
                        return Constants.LOADING_MYROSTER_CONFIRM_ALL_SHIFT;
                    case MyRosterRequestType.AddNotes:
                        return Constants.LOADING_MYROSTER_ADD_NOTES;
                    default:
                        return Constants.LOADING_MYROSTER_GET_SHIFTS;
                }
            }
        }

        public DateTime SelectedStartDate
        {
            get { return _selectedStartDate; }
            set
            {
                _selectedStartDate = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(SelectedEndDate));
            }
        }

        /// <summary>
        /// Derived on each read; the SelectedStartDate setter raises its change.
        /// </summary>
        public DateTime SelectedEndDate => SelectedStartDate.GetEndDayOfTheWeek();

        public List<ScheduleShift> Shifts
        {
            get { return _shifts; }
            set
            {
                _shifts = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsEmpty));
            }
        }

        public bool IsEmpty => Shifts.Count == 0;

        public bool IsShiftConfirmationEnabled => UserDefaultsManager.IsShiftConfirmationEnabled;

        /// <summary>
        /// Rejection needs both settings on; with confirmation off neither action is offered.
        /// </summary>
        public bool IsShiftRejectionAllowed => UserDefaultsManager.IsShiftConfirmationEnabled && UserDefaultsManager.IsShiftRejectionAllowed;

        public MyRosterViewModel(IEmployeeService employeeService, ITimeClockService timeClockService, IDialogService dialogService)
        {
            _employeeService = employeeService;
            _timeClockService = timeClockService;
            _dialogService = dialogService;
            SelectedStartDate = DateTime.Now.GetStartDayOfTheWeek();
            // Execute starts the async load and returns before it completes, so the constructor
            // does not wait for the shifts.
            LoadShiftsCommand.Execute(null);
        }

        public ICommand LoadShiftsCommand => new Command(async () =>
        {
            RequestType = MyRosterRequestType.GettingInformation;
            IsBusy = true;
            try
            {
                var shifts = await _employeeService.GetEmployeeRosterSchedules(UserDefaultsManager.CurrentUserEmployeeId, SelectedStartDate, SelectedEndDate);
                // A null answer counts as no shifts; the list is sorted by StartTime ascending and
                // assigned whole so IsEmpty is raised.
                Shifts = (shifts ?? new List<ScheduleShift>()).OrderBy(s => s.StartTime).ToList();
            }
            catch (Exception)
            {
                // On failure Shifts keeps its previous contents.
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        });

        public ICommand PreviousWeekCommand => new Command(() =>
        {
            // Ignored while busy, so the week does not move during a request.
            if (IsBusy)
            {
                return;
            }
            // Steps back one week, e.g. a start of Monday the 10th becomes Monday the 3rd, and
            // SelectedEndDate follows.
            SelectedStartDate = SelectedStartDate.AddDays(-7);
            LoadShiftsCommand.Execute(null);
        });

        public ICommand NextWeekCommand => new Command(() =>
        {
            if (IsBusy)
            {
                return;
            }
            SelectedStartDate = SelectedStartDate.AddDays(7);
            LoadShiftsCommand.Execute(null);
        });

        public ICommand ConfirmShiftCommand => new Command<ScheduleShift>(async shift =>
        {
            if (shift == null || IsBusy)
            {
                return;
            }
            // Confirming a rejected shift is asked again first.
            if (shift.ConfirmationStatus == ShiftConfirmationStatus.Rejected &&
                !await _dialogService.ShowDisplayAlertView(string.Empty, Constants.ALERTVIEW_SHIFT_ACCEPT_CONFIRMATION_MESSAGE, Constants.ALERTVIEW_OK, "Cancel"))
            {
                return;
            }
            // Set before the update so its loading message is the one shown.
            RequestType = MyRosterRequestType.ConfirmShift;
            if (await UpdateShiftConfirmation(new List<ScheduleShift> { shift }, true))
            {
                // Only the changed shift is fetched again when the update succeeded.
                await ReloadShift(shift);
            }
        });

        public ICommand RejectShiftCommand => new Command<ScheduleShift>(async shift =>
        {
            if (shift == null || IsBusy)
            {
                return;
            }
            // Rejecting asks no extra confirmation, unlike confirming a rejected shift.
            RequestType = MyRosterRequestType.RejectShift;
            if (await UpdateShiftConfirmation(new List<ScheduleShift> { shift }, false))
            {
                await ReloadShift(shift);
            }
        });

        /// <summary>
        /// Confirms every shift of the week that is not confirmed yet.
        /// </summary>
        public ICommand ConfirmAllShiftCommand => new Command(async () =>
        {
            // Only published, unconfirmed shifts are sent, e.g. of five shifts with two confirmed
            // and one unpublished, two are sent.
            var shifts = Shifts.Where(s => s.PublishedShift != null && s.ConfirmationStatus != ShiftConfirmationStatus.Confirmed).ToList();
            if (shifts.Count == 0 || IsBusy)
            {
                return;
            }
            // One prompt covers all of them when any is currently rejected.
            if (shifts.Any(s => s.ConfirmationStatus == ShiftConfirmationStatus.Rejected) &&
                !await _dialogService.ShowDisplayAlertView(string.Empty, Constants.ALERTVIEW_SHIFT_ACCEPT_CONFIRMATION_ALL_MESSAGE, Constants.ALERTVIEW_OK, "Cancel"))
            {
                return;
            }
            RequestType = MyRosterRequestType.ConfirmAllShift;
            if (await UpdateShiftConfirmation(shifts, true))
            {
                // Reloads the whole week rather than each shift separately.
                LoadShiftsCommand.Execute(null);
            }
        });

        public ICommand AddNotesCommand => new Command<ScheduleShift>(shift =>
        {
            if (shift == null || IsBusy)
            {
                return;
            }
            // The page asks for the note and then calls AddNotes with this shift.
            AddNotesEventHandler?.Invoke(this, shift);
        });

        /// <summary>
        /// Adds the note to the timesheet of the finished shift.
        /// </summary>
        public async Task AddNotes(ScheduleShift shift, string note)
        {
            // A shift without a published shift or timesheet entry, or a blank note, returns
            // without a request or alert.
            var timeSheetEntryId = shift?.PublishedShift?.TimeSheetEntry?.Id;
            if (string.IsNullOrWhiteSpace(note) || !timeSheetEntryId.HasValue)
            {
                return;
            }
            RequestType = MyRosterRequestType.AddNotes;
            IsBusy = true;
            try
            {
                await _timeClockService.AddTimeSheetNote(timeSheetEntryId.Value, TimeSheetNoteSource.MobileSubmitTimeSheet, UserDefaultsManager.CurrentUserEmployeeId, note);
                // IsBusy is cleared before the alert so the loading indicator is gone while the
                // alert shows.
                IsBusy = false;
                await _dialogService.ShowDisplayAlertView(string.Empty, Constants.ALERTVIEW_MYROSTER_ADD_NOTES_SUCCESS_MESSAGE, Constants.ALERTVIEW_OK, false);
            }
            catch (Exception)
            {
                IsBusy = false;
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
        }

        async Task<bool> UpdateShiftConfirmation(List<ScheduleShift> shifts, bool value)
        {
            IsBusy = true;
            try
            {
                // Unpublished shifts are dropped, since each id sent comes from PublishedShift.
                var publishedShifts = shifts.Where(s => s.PublishedShift != null).ToList();
                // Sends the published shift ids, the distinct customer ids of positions that have
                // one, the confirm (true) or reject (false) flag, the current local time, and each
                // published shift's id with its RowVersion.
                await _employeeService.UpdateShiftConfirmation(
                    publishedShifts.Select(s => s.PublishedShift.Id),
                    publishedShifts.Where(s => s.Position?.CustomerID != null).Select(s => s.Position.CustomerID.Value).Distinct(),
                    value,
                    DateTime.Now,
                    publishedShifts.Select(s => new PublishedShiftIDWithRowVersion { PublishedShiftID = s.PublishedShift.Id, RowVersion = s.PublishedShift.RowVersion }));
                // Success here means only that the call threw no exception.
                return true;
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
                return false;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Replaces one shift in the list with its current details.
        /// </summary>
        async Task ReloadShift(ScheduleShift shift)
        {
            RequestType = MyRosterRequestType.GettingSingleShift;
            IsBusy = true;
            try
            {
                // Looks the shift up by its own Id, not its published shift's id.
                var updatedShift = await _employeeService.GetScheduledShiftDetails(shift.Id);
                if (updatedShift != null)
                {
                    // Matches by reference to the original object, and assigns a new list so the
                    // setter raises the change.
                    Shifts = Shifts.Select(s => s == shift ? updatedShift : s).ToList();
                }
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
    }
}
