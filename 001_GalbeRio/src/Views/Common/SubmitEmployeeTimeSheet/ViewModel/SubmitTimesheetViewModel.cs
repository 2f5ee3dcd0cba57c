/*
 * A Xamarin.Forms view model that loads one employee's shifts and timesheets for a selected week,
 * groups them by day for the list, and decides whether each tapped shift or timesheet may be
 * opened. The constructor sets the week and starts LoadEmployeeTimesheetCommand. That command
 * fetches the pay calendar and pay periods once, caches them, then fetches the week's data and
 * passes it to ProvideGrouping. GetPayCycle and GetPayCycleEnd turn the cached calendar into a
 * padded start/end window. CheckInBetweenPayCycleDate tests dates against that window, both to
 * flag each day and to stop tap and edit actions. Navigation happens only through the public
 * EventHandler fields, each invoked with a null sender.
 */
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.StaffTimeSheet;
using GalbeRio.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GalbeRio.Views.Common.SubmitEmployeeTimeSheet.ViewModel
{
    public class SubmitTimesheetViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Both constants are compared against PayPeriod.Name after ToLower() in GetPayCycleEnd, so
        /// they must stay lowercase to ever match.
        /// </summary>
        public const string TWICE_MONTHLY_TAG = "twice monthly";
        public const string MONTHLY = "monthly";

        //All injected services
        IDialogService _dialogService;
        ITimesheetService _timesheetService;
        ICompanyService _companyService;

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate to a local means the null check and the call use the same
            // handler list, even if a subscriber detaches in between.
            var changed = PropertyChanged;
            changed?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        //This is where decoupling happens for this viewmodel.
        //These are actions that will be triggered after both the ViewModel and the View are created
        //This is how we can keep both decoupled so that we can trigger actions from the viewmodel
        //which inherently affects the view
        public EventHandler<EmployeeShiftModel> ShowAddScheduledTimesheetPage;
        /// <summary>
        /// Raised from OnTappedShiftCommand when the tapped shift already has a matched timesheet;
        /// the add page event is raised when it has none.
        /// </summary>
        public EventHandler<EmployeeShiftModel> ShowEditTimeSheetPage;
        /// <summary>
        /// Raised from OnEditEmployeeTimesheetCommand for a timesheet that passed the pay-cycle,
        /// lock and approval checks.
        /// </summary>
        public EventHandler<EmployeeTimesheetModel> ShowEditEmployeeTimeSheet;

        /// <summary>
        /// Starts as an empty list so IsDataEmpty can call Any() before the first load finishes;
        /// the property must not be set to null for the same reason. Writing this public field
        /// directly raises no change notification.
        /// </summary>
        public List<EmployeeTimesheetAndShiftGroup> _employeeTimesheetAndShiftGroups = new List<EmployeeTimesheetAndShiftGroup>();

        /// <summary>
        /// Both caches are filled on the first load and never cleared, so later week changes reuse
        /// them; GetPayCycleEnd needs _payPeriods filled before it runs.
        /// </summary>
        EmployeePayCalendar _employeePayCalendar;
        List<PayPeriod> _payPeriods;

        bool _isBusy;

        /// <summary>
        /// IsDataEmpty reads this list but has no setter of its own, so this setter raises its
        /// notification too.
        /// </summary>
        public List<EmployeeTimesheetAndShiftGroup> EmployeeTimesheetAndShiftGroups
        {
            get => _employeeTimesheetAndShiftGroups;
            set
            {
                _employeeTimesheetAndShiftGroups = value;
                this.OnPropertyChanged(nameof(EmployeeTimesheetAndShiftGroups));
                this.OnPropertyChanged(nameof(IsDataEmpty));
            }
        }

       

        /// <summary>
        /// IsDataEmpty and IsListViewShown both depend on this flag, so their notifications are
        /// raised here; while busy both are false, so neither the list nor the empty state shows.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                this.OnPropertyChanged(nameof(IsBusy));
                this.OnPropertyChanged(nameof(IsDataEmpty));
                this.OnPropertyChanged(nameof(IsListViewShown));
            }
        }

        /// <summary>
        /// True only when loading has finished and at least one day group exists.
        /// </summary>
        public bool IsListViewShown
        {
            get
            {
                if (IsBusy)
                    return false;
                if (IsDataEmpty)
                    return false;
                return true;
            }
        }

        public bool IsDataEmpty
        {
            get
            {
                if (IsBusy)
                    return false;
                return !EmployeeTimesheetAndShiftGroups.Any();
            }
        }

        /// <summary>
        /// Plain auto-properties with no change notification; the week commands change them and
        /// then reload.
        /// </summary>
        public DateTime SelectedStartDate { get; set; }
        public DateTime SelectedEndDate { get; set; }



        public SubmitTimesheetViewModel(IDialogService dialogService, ITimesheetService timesheetService, ICompanyService companyService)
        {
            this._dialogService = dialogService;
            this._timesheetService = timesheetService;
            this._companyService = companyService;

            SelectedStartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0, 0).GetStartTime();
            SelectedEndDate = SelectedStartDate.GetEndDayOfTheWeek();
            // IsBusy is set before the command's first await, so by the time the constructor
            // returns the view model is already busy, while the data arrives later.
            LoadEmployeeTimesheetCommand.Execute(null);
        }

        /// <summary>
        /// Each get builds a new Command. The load does not check IsBusy itself; only the week
        /// commands guard against running while busy.
        /// </summary>
        public ICommand LoadEmployeeTimesheetCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Set before any await so the week buttons ignore clicks for the whole load.
                    IsBusy = true;

                    try
                    {
                        // A null calendar shows an error and returns before any grouping, so the
                        // previous list stays; the finally block still clears IsBusy.
                        if (_employeePayCalendar == null)
                        {
                            var employeePayCalendar = await GetEmployeePayCalendar();
                            if (employeePayCalendar == null)
                            {
                                await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE, ErrorCode.PayCalendarNotFound, false);
                                return;
                            }
                            _employeePayCalendar = employeePayCalendar;
                        }

                        // If the service returns null, the field stays null and the next load asks
                        // again.
                        if (_payPeriods == null)
                        {
                            _payPeriods = await GetPayPeriods();
                        }

                        //Gets all timesheets under the user
                        var employeeTimeSheets = await _timesheetService.GetMyTimesheetsV2(SelectedStartDate, SelectedEndDate, UserDefaultsManager.CurrentUserEmployeeId, CachedData.Instance.CurrentEmployee.PersonID, UserDefaultsManager.CurrentUserCompanyId);

                        //We group every timesheet with the shift to which it belongs
                        //So that they will be properly positioned on the UI
                        ProvideGrouping(employeeTimeSheets);
                    }
                    catch (Exception ex)
                    {
                        // Any failure from the services or from grouping ends up here and shows a
                        // generic alert; the displayed groups are left unchanged.
                        await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_FAILED_MESSAGE, Constants.ALERTVIEW_OK, false);
                    }
                    finally
                    {
                        // IsBusy stays true for 500 ms after the work ends, on success or failure,
                        // so navigation stays blocked during that time.
                        await Task.Delay(500);
                        IsBusy = false;
                    }

                });
            }

        }

        async Task<EmployeePayCalendar> GetEmployeePayCalendar()
        {
            return await _companyService.GetEmployeePayCalendar(UserDefaultsManager.CurrentUserEmployeeId);
        }

        async Task<List<PayPeriod>> GetPayPeriods()
        {
            return await _companyService.GetPayPeriods();
        }

        /// <summary>
        /// Returns a two-item list, [start, end], padded by two days on each side. With no calendar
        /// start date, a week beginning on day D gives D-2 to D+9. Otherwise the window comes from
        /// the calendar and today's date, not from selectedWeek.
        /// </summary>
        public List<DateTime> GetPayCycle(DateTime selectedWeek)
        {
            var selectedPayCycle = new List<DateTime>();

            //Defaulting Pay Cycle to the selected week if employee payCalendar is not set
            if (_employeePayCalendar?.PayCalendarStartDate == null)
            {
                selectedPayCycle.Add(selectedWeek.AddDays(-2));
                selectedPayCycle.Add(selectedWeek.AddDays(9));
                return selectedPayCycle;
            }

            List<DateTime> payPeirod = new List<DateTime>();

            // The check above means HasValue is always true here, so ctrDate is the calendar's
            // start date at midnight.
            DateTime ctrDate = new DateTime(
                _employeePayCalendar.PayCalendarStartDate.HasValue ? _employeePayCalendar.PayCalendarStartDate.Value.Year : selectedWeek.Year,
                _employeePayCalendar.PayCalendarStartDate.HasValue ? _employeePayCalendar.PayCalendarStartDate.Value.Month : selectedWeek.Month,
                _employeePayCalendar.PayCalendarStartDate.HasValue ? _employeePayCalendar.PayCalendarStartDate.Value.Day : selectedWeek.Day,
                0, 0, 0);

            // A missing PayPeriodDays means a seven-day step.
            int calendarDays = _employeePayCalendar.PayPeriodDays.HasValue ? _employeePayCalendar.PayPeriodDays.Value : 7;

            DateTime now = DateTime.Now.Date;
            DateTime currentDay = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
            DateTime nextMonthCounter = currentDay;
            // Collects cycle start dates from the calendar start up to today. The do-while adds
            // the first date even if it lies after today. Example: start S, 14 days, today S+30
            // adds S, S+14 and S+28; the next value, S+42, is past today, so the loop stops.
            do
            {
                payPeirod.Add(ctrDate);

                if (_employeePayCalendar.IsFixed == true)
                {
                    if (calendarDays > 0)
                    {
                        // The loop only continues while ctrDate is on or before today, so this
                        // branch can only be taken on the first pass, when the calendar start is
                        // after today. It then moves ctrDate to one month past today, and the loop
                        // ends.
                        if (ctrDate > nextMonthCounter)
                        {
                            nextMonthCounter = nextMonthCounter.AddMonths(1);
                            ctrDate = nextMonthCounter;
                        }
                        else
                        {
                            ctrDate = ctrDate.AddDays(calendarDays);
                        }
                    }
                    else ctrDate = ctrDate.AddMonths(1);
                }
                else
                {
                    ctrDate = ctrDate.AddDays(calendarDays);
                }
            }
            while (ctrDate <= currentDay);

            // The do-while guarantees at least one item; the last one is the latest cycle start
            // reached.
            var selectedPayCycleDate = payPeirod[payPeirod.Count - 1];
            
            // Both ends are widened by two days: here for the start, and inside GetPayCycleEnd for
            // the end.
            selectedPayCycle.Add(selectedPayCycleDate.AddDays(-2));
            selectedPayCycle.Add(GetPayCycleEnd(selectedPayCycleDate, _employeePayCalendar.PayPeriodName));

            return selectedPayCycle;
        }

        /// <summary>
        /// The period is found by exact, case-sensitive name and then switched on its lowercase
        /// form. If no period matches, the current time is returned without the two-day padding.
        /// Twice monthly: start day 1 gives day 14, start day 16 gives day 30. Monthly: day 1 gives
        /// that month's last day. Other periods: a start plus NumberOfDays-1, so 14 days gives
        /// start+13. Two days are then added.
        /// </summary>
        private DateTime GetPayCycleEnd(DateTime payCycleStart, string payPeriodName)
        {
            var payPeriod = _payPeriods.Where(pp => pp.Name.Equals(payPeriodName)).FirstOrDefault();
            if (payPeriod == null)
            {
                return DateTime.Now;
            }
            DateTime payCycleEnd;
            switch (payPeriod.Name.ToLower())
            {
                case TWICE_MONTHLY_TAG:
                    if (payCycleStart.Day <= 14)
                    {
                        payCycleEnd = payCycleStart.AddDays(13);
                    }
                    else
                    {
                        payCycleEnd = payCycleStart.AddDays(14);
                    }
                    break;
                case MONTHLY:
                    var nextMonthStart = payCycleStart.AddMonths(1);
                    payCycleEnd = nextMonthStart.AddDays(-1);
                    break;
                default:
                    payCycleEnd = payCycleStart.AddDays(payPeriod.NumberOfDays - 1);
                    break;
            }
            return payCycleEnd.AddDays(2);
        }

        /// <summary>
        /// Every day returned by the service becomes its own group holding just that day, keyed by
        /// its date in DEFAULT_ROW_DAY_FORMAT. The pay cycle is recomputed for each day.
        /// </summary>
        void ProvideGrouping(List<EmployeeShiftsAndTimesheets> employeeTimeSheets)
        {

            var timesheetAndShiftGroups = new List<EmployeeTimesheetAndShiftGroup>();

            foreach (var q in employeeTimeSheets)
            {
                //Scheduled shift and timesheet to be matched.
                MatchScheduledShift(q.Shifts, q.EmployeeTimesheetEntries);

                // This flag marks whether the day falls inside the padded pay-cycle window.
                q.IsSubmissionAllowed = CheckInBetweenPayCycleDate(GetPayCycle(SelectedStartDate), q.DayOfTheWeek);

                var employeetimesheetandshiftsList = new List<EmployeeShiftsAndTimesheets>();
                employeetimesheetandshiftsList.Add(q);

                timesheetAndShiftGroups.Add(new EmployeeTimesheetAndShiftGroup(q.DayOfTheWeek.ToString(Constants.DEFAULT_ROW_DAY_FORMAT), employeetimesheetandshiftsList));
            }

            // Assigning through the property raises the list and empty-state notifications once
            // for the whole week.
            EmployeeTimesheetAndShiftGroups = timesheetAndShiftGroups;
        }

        /// <summary>
        /// Returns true whenever the company has staff timesheet validation turned off. Otherwise
        /// both bounds are inclusive to the tick, so when the end bound is at midnight, a time
        /// later on that day counts as outside.
        /// </summary>
        public bool CheckInBetweenPayCycleDate(List<DateTime> payCycle, DateTime ctrDate)
        {
            if (!CachedData.Instance.CompanyConfig.StaffTimeSheetValidationEnabled)
                return true;
            if (ctrDate.Ticks >= payCycle[0].Ticks && ctrDate.Ticks <= payCycle[1].Ticks)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each shift gets the first timesheet that carries the same shift id, or null when none
        /// matches. Timesheets without an id never match. Timesheets that match no shift are left
        /// as they are.
        /// </summary>
        void MatchScheduledShift(List<EmployeeShiftModel> shifts, List<EmployeeTimesheetModel> tempTimeSheets)
        {
            foreach (var shift in shifts)
            {
                shift.EmployeeTimesheetEntry = tempTimeSheets
                    .Where(ts => ts.PublishedShiftId.HasValue && ts.PublishedShiftId == shift.PublishedShiftId)
                    .FirstOrDefault();
            }
        }

        /// <summary>
        /// Previous Clicked Week Button Command
        /// Decreases the selected start and end dates by 1 week
        /// On each click, it will trigger the LoadEmployeeTimesheetCommand
        /// </summary>
        public ICommand PreviousWeekCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (IsBusy)
                        return;
                    // Both ends move together, so the window keeps its length.
                    SelectedStartDate = SelectedStartDate.AddDays(-7);
                    SelectedEndDate = SelectedEndDate.AddDays(-7);
                    LoadEmployeeTimesheetCommand.Execute(null);
                });
            }
        }

        /// <summary>
        /// Next Clicked Week Button Command
        /// Increases the selected start and end dates by 1 week
        /// On each click, it will trigger the LoadEmployeeTimesheetCommand
        /// </summary>
        public ICommand NextWeekCommand
        {
            get
            {
                return new Command(async () =>
                {
                    //Cancels on clickable timesheet if the data is still loading;
                    if (IsBusy)
                        return;

                    // Same as the previous-week step, but seven days forward.
                    SelectedStartDate = SelectedStartDate.AddDays(7);
                    SelectedEndDate = SelectedEndDate.AddDays(7);
                    LoadEmployeeTimesheetCommand.Execute(null);
                });
            }
        }

        /// <summary>
        /// Timepunch page is activated if a timesheet is tapped.
        /// For a time punch page to be views, the pending timesheet needs to be not approved
        /// The timesheet also needs to be properly matched with the scheduled shift
        /// </summary>
        public ICommand OnTappedShiftCommand
        {
            get
            {
                return new Command(async (object shift) =>
                {
                    var employeeShift = shift as EmployeeShiftModel;

                    // The checks run in this order: approved, locked (either the shift's flag or
                    // its entry's flag), outside the pay cycle, then add or edit. The first one
                    // that fails stops the tap.
                    if (employeeShift.EmployeeTimesheetEntry?.IsApproved ?? false)
                    {
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMESHEET_APPROVED_MESSAGE, false);
                        return;
                    }
                    if (employeeShift.IsTimeSheetLocked || (employeeShift.EmployeeTimesheetEntry?.IsLocked ?? false))
                    {
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMESHEET_LOCKED_MESSAGE, false);
                        return;
                    }
                    // Unlike the approval and lock checks, an out-of-cycle shift is refused
                    // silently, with no alert.
                    if(!CheckInBetweenPayCycleDate(GetPayCycle(SelectedStartDate), employeeShift.StartTime))
                    {
                        return;
                    }
                    if (employeeShift.EmployeeTimesheetEntry == null)
                    {
                        ShowAddScheduledTimesheetPage?.Invoke(null, employeeShift);
                        return;
                    }
                    ShowEditTimeSheetPage?.Invoke(null, employeeShift);
                });
            }
        }

        public ICommand OnEditEmployeeTimesheetCommand
        {
            get
            {
                return new Command(async (object employeetimesheet) =>
                {
                    var employeeTimesheet = employeetimesheet as EmployeeTimesheetModel;
                    // The pay-cycle check comes first here, so an out-of-cycle timesheet returns
                    // silently even if it is also locked or approved.
                    if(!CheckInBetweenPayCycleDate(GetPayCycle(SelectedStartDate), employeeTimesheet.StartTime))
                    {
                        return;
                    }
                    if (employeeTimesheet?.IsLocked == true)
                    {
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMESHEET_LOCKED_MESSAGE, false);
                        return;
                    }
                    if (employeeTimesheet?.IsApproved == true)
                    {
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMESHEET_APPROVED_MESSAGE, false);
                        return;
                    }
                    ShowEditEmployeeTimeSheet?.Invoke(null, employeeTimesheet);
                });
            }
        }

        public ICommand OnAddUnscheduledTimesheetCommand
        {
            get
            {
                // Builds a fresh shift with no matched timesheet and opens the same add page used
                // for scheduled shifts. The times are offsets from DayOfTheWeek, so a midnight
                // value gives 09:00 to 17:30. No busy or pay-cycle check runs here.
                return new Command((object employeetimesheet) =>
                {
                    var employeeShiftAndTimesheet = employeetimesheet as EmployeeShiftsAndTimesheets;
                    var employeeShift = new EmployeeShiftModel();
                    employeeShift.StartTime = employeeShiftAndTimesheet.DayOfTheWeek.AddHours(9);
                    employeeShift.EndTime = employeeShiftAndTimesheet.DayOfTheWeek.AddHours(17).AddMinutes(30);
                    ShowAddScheduledTimesheetPage?.Invoke(null, employeeShift);
                });
            }
        }

    }
}
