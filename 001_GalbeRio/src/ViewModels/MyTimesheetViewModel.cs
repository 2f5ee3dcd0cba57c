/*
 * Backs the employee timesheet screen. It loads the week's shifts and timesheets, the pay
 * calendar, pay periods, locations and positions, then builds an entry from the selected picker
 * indexes and times and saves or deletes it through the timesheet service. Pickers bind to index
 * properties, and saving reads _locations and _positions by those indexes, so both lists must be
 * loaded first. GetPayCycleDetails must finish before GetPayCycle, which reads the calendar and
 * periods it stores. The synchronous wrappers run the async work on the thread pool and block
 * until it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;
using Xamarin.Forms;

namespace GalbeRio.ViewModels
{
	public class MyTimesheetViewModel : OldBaseViewModel
	{
		ITimesheetService _client;
		ICompanyService _companyService;
		/// <summary>
		/// Filled by ExecuteGetLocationsForEmployee and indexed by SelectedLocationIndex when
		/// saving.
		/// </summary>
		List<AssignedLocationModel> _locations;
		/// <summary>
		/// Filled by ExecuteGetPositionsByLocationId and indexed by SelectedPositionIndex when
		/// saving.
		/// </summary>
		List<PositionModel> _positions;

		/// <summary>
		/// When null, a save is treated as unscheduled and UnscheduledTimeSheetNote is attached;
		/// otherwise the current employee's note is looked up in it.
		/// </summary>
		public EmployeeTimesheetModel TimeSheetModel;

		// employee pay cycle detail
		EmployeePayCalendar _employeePayCalendar;
		/// <summary>
		/// Searched by name in GetPayCycleEnd.
		/// </summary>
		List<PayPeriod> _payPeriods;

		public MyTimesheetViewModel ()
		{
			_client = DependencyService.Get<ITimesheetService> ();
			_companyService = DependencyService.Get<ICompanyService>();
			// Created here so ExecuteSaveTimesheet can set its Source without a null check.
			UnscheduledTimeSheetNote = new TimeSheetNote ();
		}

		/// <summary>
		/// Non-zero links the saved entry to that published shift; 0 means no shift.
		/// </summary>
		public int PublishedShiftId { get; set; }
		/// <summary>
		/// Non-zero turns a save into an update of that entry and lets delete run; 0 means a new
		/// entry.
		/// </summary>
		public int EmployeeTimesheetId { get; set; }

		public TimeSheetNote TimeSheetNote { get; set; }
		public TimeSheetNote UnscheduledTimeSheetNote { get; set; }

		DateTime selectedDate;
		public const string SelectedDateProp = "SelectedDate";
		public DateTime SelectedDate {
			get { return selectedDate; }
			set {
				SetProperty (ref selectedDate, value, SelectedDateProp);
			}
		}

		int selectedLocationIndex;
		public const string SelectedLocationIndexProp = "SelectedLocationIndex";
		public int SelectedLocationIndex {
			get { return selectedLocationIndex; }
			set {
				SetProperty (ref selectedLocationIndex, value, SelectedLocationIndexProp);
			}
		}

		int selectedPositionIndex;
		public const string SelectedPositionIndexProp = "SelectedPositionIndex";
		public int SelectedPositionIndex {
			get { return selectedPositionIndex; }
			set {
				SetProperty (ref selectedPositionIndex, value, SelectedPositionIndexProp);
			}
		}

		int selectedEntryTypeIndex;
		public const string SelectedEntryTypeIndexProp = "SelectedEntryTypeIndex";
		public int SelectedEntryTypeIndex {
			get { return selectedEntryTypeIndex; }
			set {
				SetProperty (ref selectedEntryTypeIndex, value, SelectedEntryTypeIndexProp);
			}
		}

		TimeSpan selectedStartTime;
		public const string SelectedStartTimeProp = "SelectedStartTime";
		public TimeSpan SelectedStartTime {
			get { return selectedStartTime; }
			set {
				SetProperty (ref selectedStartTime, value, SelectedStartTimeProp);
			}
		}

		TimeSpan selectedEndTime;
		public const string SelectedEndTimeProp = "SelectedEndTime";
		public TimeSpan SelectedEndTime {
			get { return selectedEndTime; }
			set {
				SetProperty (ref selectedEndTime, value, SelectedEndTimeProp);
			}
		}

		int selectedBreakMinsIndex;
		public const string SelectedBreakMinsIndexProp = "SelectedBreakMinsIndex";
		public int SelectedBreakMinsIndex {
			get { return selectedBreakMinsIndex; }
			set {
				SetProperty (ref selectedBreakMinsIndex, value, SelectedBreakMinsIndexProp);
			}
		}
		/// <summary>
		/// Read by ExecuteSaveTimesheet only when TimeSheetModel is set and holds no note from the
		/// current employee.
		/// </summary>
		public string timeSheetNotes;
		public const string TimeSheetNotesProp = "TimeSheetNotes";

		/// <summary>
		/// Builds break picker values from 0 to 300 in steps of 15, which gives 21 strings. The
		/// loop ends once minIndex reaches 315, one step past the limit. SelectedBreakMinsIndex
		/// indexes this list, so index 3 means 45 minutes.
		/// </summary>
		public List<string> GetBreakMinutesOptions()
		{
			var breakMinutesOptions = new List<string>();
			int totalMinutes = 300;
			int minIndex = 0;
			int incrementValue = 15;
			do
			{
				breakMinutesOptions.Add(minIndex.ToString());
		        minIndex += incrementValue;
            } while (minIndex != totalMinutes + incrementValue);

			return breakMinutesOptions;
		}

		/// <summary>
		/// GetPayCycle reads both fields set here, so this call must complete before it.
		/// </summary>
		public async Task GetPayCycleDetails()
		{
			IsBusy = true;
			_employeePayCalendar = await GetEmployeePayCalendar ();
			_payPeriods = await GetPayPeriods ();
			IsBusy = false;
		}
		public async Task<EmployeeShiftsAndTimesheets> GetMyTimesheets (DateTime selectedStartWeek)
		{
			var data = await ExecuteGetMyTimesheets (selectedStartWeek);
			return data;
		}

		/// <summary>
		/// Runs the async load on the thread pool and blocks until it ends. The result also stays
		/// in _locations for saving.
		/// </summary>
		public List<AssignedLocationModel> GetLocationsForEmployee()
		{
			Task<List<AssignedLocationModel>> task =
				Task.Run<List<AssignedLocationModel>>(() =>
				{
					return ExecuteGetLocationsForEmployee();
				});
			return task.Result;
		}

		/// <summary>
		/// Blocks like GetLocationsForEmployee and also keeps the result in _positions for saving.
		/// </summary>
		public List<PositionModel> GetPositionsByLocationId(int locationId)
		{
			Task<List<PositionModel>> task =
				Task.Run<List<PositionModel>>(() =>
				{
					return ExecuteGetPositionsByLocationId(locationId);
				});
			return task.Result;
		}

		/// <summary>
		/// Returns an empty string on success and otherwise a message to show.
		/// </summary>
		public string SaveEmployeeTimesheetEntry ()
		{
			Task<string> task = Task.Run<string>(() => {
				return ExecuteSaveTimesheet();
			});

			return task.Result;
		}

        /// <summary>
        /// Returns true when the company turns timesheet validation off. Otherwise it returns true
        /// only when ctrDate lies between payCycle[0] and payCycle[1], both ends included, so
        /// payCycle needs two entries, as GetPayCycle returns.
        /// </summary>
        public bool CheckInBetweenDate(List<DateTime> payCycle, DateTime ctrDate)
        {
            if (!CachedData.Instance.CompanyConfig.StaffTimeSheetValidationEnabled)
            {
                return true;
            }

            if (ctrDate.Ticks >= payCycle[0].Ticks && ctrDate.Ticks <= payCycle[1].Ticks)
            {
                return true;
            }
            return false;
        }

		/// <summary>
		/// Maps the entry type picker index to the Id of the cached entry type at the same
		/// position.
		/// </summary>
		public int GetEntryTypeValue ()
		{
			return CachedData.Instance.TimesheetEntryTypes [SelectedEntryTypeIndex].Id;
		}

		/// <summary>
		/// Returns false when no saved EmployeeTimesheetId exists; otherwise it returns the
		/// service's result.
		/// </summary>
		public bool DeleteEmployeeTimesheet()
		{
			Task<bool> task = Task.Run<bool>(() => {
				return ExecuteDeleteEmployeeTimesheet();
			});

			return task.Result;
		}

		/// <summary>
		/// Writes the backing fields directly, bypassing SetProperty. The date goes to 1900-01-01,
		/// and the break index, notes and TimeSheetModel are left as they are.
		/// </summary>
		public void Reset ()
		{
			selectedEntryTypeIndex = 0;
			selectedLocationIndex = 0;
			selectedPositionIndex = 0;
			selectedStartTime = new TimeSpan ();
			selectedEndTime = new TimeSpan ();
			selectedDate = new DateTime (1900, 1, 1);
			EmployeeTimesheetId = 0;
			PublishedShiftId = 0;
		}
		public async Task<EmployeePayCalendar> GetEmployeePayCalendar()
		{
			var data = await _companyService.GetEmployeePayCalendar(CachedData.Instance.CurrentEmployee.EmployeeID);
			return data;
		}

		async Task<List<PayPeriod>> GetPayPeriods()
		{
			var data =  await _companyService.GetPayPeriods();
			return data;
		}

		/// <summary>
		/// Returns [window start, window end]. With no calendar start date, the window runs from
		/// selectedWeek minus 2 days to selectedWeek plus 9. Otherwise it walks period starts from
		/// the calendar start date and keeps the last one on or before today, or the start date
		/// itself if that is later. The window opens two days before that start, and GetPayCycleEnd
		/// pads the end by two days.
		/// </summary>
		public List<DateTime> GetPayCycle (DateTime selectedWeek)
		{
			var payCycle = new List<DateTime>();

			if (_employeePayCalendar.PayCalendarStartDate == null) {
				payCycle.Add(selectedWeek.AddDays(-2));
				payCycle.Add(selectedWeek.AddDays(9));
				return payCycle;
			}

			var payCalendarDates = new List<DateTime> ();
			var ctrDate = new DateTime (_employeePayCalendar.PayCalendarStartDate != null ? _employeePayCalendar.PayCalendarStartDate.Value.Year : selectedWeek.Year,
									 _employeePayCalendar.PayCalendarStartDate != null ? _employeePayCalendar.PayCalendarStartDate.Value.Month : selectedWeek.Month,
									 _employeePayCalendar.PayCalendarStartDate != null ? _employeePayCalendar.PayCalendarStartDate.Value.Day : selectedWeek.Day, 00, 00, 00);

			// Defaults to weekly periods when the calendar gives no length.
			int payPeriodDays = _employeePayCalendar.PayPeriodDays != null ? _employeePayCalendar.PayPeriodDays.Value : 7;

			DateTime currentDateTime = DateTime.Now.Date;
			var todaysDate = new DateTime (currentDateTime.Year, currentDateTime.Month, currentDateTime.Day, 00, 00, 00);

			var sDate = ctrDate;

			// The date is added before the loop test, so the first start is kept even if it lies
			// after today.
			do{
				payCalendarDates.Add ( ctrDate );

				// IsFixed must have a value here. A fixed calendar with a positive length gives
				// two starts a month, the anchor day and the anchor plus payPeriodDays: anchor Jan
				// 1 with 15 days yields Jan 1, Jan 16, Feb 1, Feb 16. With no positive length it
				// steps one month at a time.
				if (_employeePayCalendar.IsFixed.Value) {
					if (payPeriodDays > 0) {
						if (ctrDate > sDate) {
							sDate = sDate.AddMonths (1);
							ctrDate = sDate;
						} else {
							ctrDate = ctrDate.AddDays (payPeriodDays);
						}
					} else {
						ctrDate = ctrDate.AddMonths (1);
					}

				} else {

					// A floating calendar steps by payPeriodDays: 14 days from Jan 5 yields Jan 5,
					// Jan 19, Feb 2.
					ctrDate = ctrDate.AddDays (payPeriodDays);
				}
			} while (ctrDate <= todaysDate);

			var startCycle = payCalendarDates [payCalendarDates.Count - 1];

			var displayDate = startCycle.AddDays (-2);

			payCycle.Add (displayDate);

			payCycle.Add (GetPayCycleEnd (startCycle, _employeePayCalendar.PayPeriodName));

			return payCycle;
		}

		/// <summary>
		/// Finds the pay period by exact, case-sensitive name, then switches on the lower-cased
		/// name. An unknown name returns the current time without padding.
		/// </summary>
		DateTime GetPayCycleEnd(DateTime payCycleStart, string payPeriodName)
		{
			var payPeriod = _payPeriods.Where (pp => pp.Name.Equals (payPeriodName)).FirstOrDefault ();
	
			if (payPeriod == null)
				return DateTime.Now;

			var payCycleEnd = new DateTime();

			switch (payPeriod.Name.ToLower()) {
			case "twice monthly":
				// A first-half cycle spans 14 days (the 1st to the 14th), and a second-half cycle
				// adds 15 days, so Jan 16 ends on Jan 31.
				if (payCycleStart.Day <= 14) {
					payCycleEnd = payCycleStart.AddDays (13);
				} else {
					payCycleEnd = payCycleStart.AddDays (15);
				}
				break;
			case "monthly":
				// Ends the day before the same date next month, so Mar 5 ends on Apr 4.
				var nextMonth = payCycleStart.AddMonths (1);
				payCycleEnd = nextMonth.AddDays (-1);
				break;

			default:
				// The length counts both ends, so 14 days from Jan 1 ends on Jan 14.
				payCycleEnd = payCycleStart.AddDays (payPeriod.NumberOfDays - 1);
				break;
			}

			// Adds two days after the end to match the two days shown before the start, so Jan 14
			// becomes Jan 16.
			payCycleEnd = payCycleEnd.AddDays (2);

			return payCycleEnd;
		}
		async Task<EmployeeShiftsAndTimesheets> ExecuteGetMyTimesheets(DateTime selectedStartWeek)
		{
			IsBusy = true;
			var entries = new EmployeeShiftsAndTimesheets ();
			// Any failure is swallowed and the empty result is returned, so an error looks like an
			// empty week.
			try {
				// Queries from midnight of the selected day to 23:59:59 seven days later, eight
				// calendar days in all: Jan 1 00:00 to Jan 8 23:59:59.
				var startOfWeek = new DateTime (selectedStartWeek.Year, selectedStartWeek.Month, selectedStartWeek.Day, 0, 0, 0);

                var currentWeek = startOfWeek.AddDays(7);
                var endOfWeek = new DateTime(currentWeek.Year, currentWeek.Month, currentWeek.Day, 23, 59, 59);

                entries = await _client.GetMyTimesheets(startOfWeek, endOfWeek );

			} catch { } finally {
				IsBusy = false;
			}

			return entries;
		}

		async Task<List<AssignedLocationModel>> ExecuteGetLocationsForEmployee()
		{
			IsBusy = true;
			_locations = new List<AssignedLocationModel>();
			try
			{
				var userRole = UserDefaultsManager.CurrentUserRole;
				// Managers and admins get every location; other roles get only their assigned
				// ones.
				LocationsFilterType locationFilterType = LocationsFilterType.Assigned;				
				if (userRole == "Manager" || userRole == "Admin" )
				{
					locationFilterType = LocationsFilterType.All;
				}
				var allLocations = await CachedData.Instance.GetLocations(locationFilterType);
				if (allLocations != null)
				{
					// Sorting by name keeps picker indexes aligned with _locations when saving. A
					// null result or a failed load leaves the list empty.
					_locations = allLocations.OrderBy(l => l.Name).ToList();
				}
			}
			catch (Exception)
			{
			}

			IsBusy = false;
			return _locations;
		}

		async Task<List<PositionModel>> ExecuteGetPositionsByLocationId(int locationId)
		{
			IsBusy = true;
			_positions = new List<PositionModel> ();
			try {
				// Replaces _positions with the location's positions sorted by name; saving reads
				// this list by SelectedPositionIndex.
				_positions = await _companyService.GetPositionsByLocationId(locationId);
				_positions = _positions.OrderBy (p => p.Name).ToList ();
			} catch {
			
			}

			IsBusy = false;
			return _positions;
		} 

		async Task<string> ExecuteSaveTimesheet()
		{
			string responseMsg = string.Empty;
			// A negative index means no position is picked. The returned string is the only
			// signal: empty on success, a message otherwise.
			if (selectedPositionIndex < 0)
			{
				responseMsg = "Site is required.";
			} else {
				
				IsBusy = true;
				// Any exception, including an index out of range in _locations, _positions or the
				// break options, becomes the generic error message.
				try {

					// Turns the selected break label into minutes, so index 2 gives 30.
					var breakMinLabel = GetBreakMinutesOptions()[SelectedBreakMinsIndex].Replace("minutes", "").Trim();
					var timesheet = new EmployeeTimesheetModel {
						StartTime = new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day, selectedStartTime.Hours, selectedStartTime.Minutes, selectedStartTime.Seconds),
						EndTime = new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day, selectedEndTime.Hours, selectedEndTime.Minutes, selectedEndTime.Seconds),
						LocationId = _locations[selectedLocationIndex].LocationId,
						PositionId = _positions[selectedPositionIndex].Id,
						BreakMinutes = Convert.ToInt16(breakMinLabel)
					};

					// An unscheduled entry sends the prepared note. A scheduled one reuses the
					// employee's existing note, or sends timeSheetNotes as a new note only if it
					// is non-empty.
					if (TimeSheetModel == null) 
					{
						UnscheduledTimeSheetNote.Source = TimeSheetNoteSource.MobileSubmitTimeSheet;
						timesheet.TimeSheetNote = UnscheduledTimeSheetNote;
					}
					else
					{
						var note = TimeSheetModel.GetNotes(UserDefaultsManager.CurrentUserEmployeeId);
						if (note == null)
						{
							if(timeSheetNotes !=null && timeSheetNotes.Length > 0)
							{
								timesheet.TimeSheetNote = new TimeSheetNote
								{
									ID = 0,
									Note = timeSheetNotes,
									Source = TimeSheetNoteSource.MobileSubmitTimeSheet
								};
							}
						} 
						else
						{
							timesheet.TimeSheetNote = note;
						}
					}

					// An end before the start means the shift crosses midnight, so the end moves
					// to the next day: 22:00 to 06:00 on Mar 1 ends Mar 2 at 06:00.
					if (selectedEndTime < selectedStartTime) {
						timesheet.EndTime = timesheet.EndTime.AddDays (1);
					}

					if (PublishedShiftId != 0) {
						timesheet.PublishedShiftId = PublishedShiftId;
					}
						
					timesheet.EntryTypeId = GetEntryTypeValue ();

					if (EmployeeTimesheetId != 0) {
						timesheet.Id = EmployeeTimesheetId;
					}

					// The service returns 0 on failure and the entry's id otherwise. The early
					// return below still runs the finally block.
					int id =  await _client.AddUpdateEmployeeEntry (timesheet);
					if (id == 0) {
						responseMsg = "An error has occurred.";
						return responseMsg;
					}

					// Keeps the new id for shift-linked entries, so a later save updates this
					// entry and a delete targets it.
					if (PublishedShiftId > 0) {
						EmployeeTimesheetId = id;
					}
				} catch {
					responseMsg = "An error has occurred.";
				} finally {
					IsBusy = false;
				}
			}
			return responseMsg;

		}

		async Task<bool> ExecuteDeleteEmployeeTimesheet()
		{
			if (EmployeeTimesheetId > 0) {
				return await _client.DeleteEmployeeTimesheetEntry (EmployeeTimesheetId);
			}
			return false;
		}
	}
}
