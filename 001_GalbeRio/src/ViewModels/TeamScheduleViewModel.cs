/*
 * Shows one day's shifts for the team, or a customer account's guard roster, grouped by location
 * and position, with a seven-day strip for picking the day. The constructor fixes the week from
 * today and then sets SelectedDate. That setter rebuilds WeekDays from SelectedStartDate, so the
 * start has to be set first. LoadTeamScheduleCommand reads the service page by page until every
 * item is read, then sorts and groups the shifts into GroupedShifts. SelectDayCommand changes the
 * day and reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;

namespace GalbeRio.ViewModels
{
    /// <summary>
    /// The team's shifts on the selected day of the selected week, grouped by site and position.
    /// </summary>
    public class TeamScheduleViewModel : BaseViewModel
    {
        readonly IEmployeeService _employeeService;
        DateTime _selectedDate;
        List<TeamScheduleWeekDay> _weekDays = new List<TeamScheduleWeekDay>();
        List<GroupedEmployeeShiftModel> _groupedShifts = new List<GroupedEmployeeShiftModel>();

        /// <summary>
        /// Set only in the constructor within this class, so the strip stays on the week that
        /// contains the day the view model was created.
        /// </summary>
        public DateTime SelectedStartDate { get; set; }
        public DateTime SelectedEndDate { get; set; }

        /// <summary>
        /// Setting the day also marks it in the week strip.
        /// </summary>
        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set
            {
                _selectedDate = value;
                OnPropertyChanged();
                // Builds seven days from the week start. Only the day whose date equals the new
                // value is active, so a date outside the week marks none.
                WeekDays = Enumerable.Range(0, 7).Select(i => new TeamScheduleWeekDay
                {
                    CompleteDate = SelectedStartDate.Date.AddDays(i),
                    IsActive = SelectedStartDate.Date.AddDays(i) == value.Date
                }).ToList();
            }
        }

        public List<TeamScheduleWeekDay> WeekDays
        {
            get { return _weekDays; }
            set { _weekDays = value; OnPropertyChanged(); }
        }

        public List<GroupedEmployeeShiftModel> GroupedShifts
        {
            get { return _groupedShifts; }
            set
            {
                _groupedShifts = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsEmpty));
            }
        }

        public bool IsEmpty => GroupedShifts.Count == 0;

        public TeamScheduleViewModel(IEmployeeService employeeService)
        {
            _employeeService = employeeService;
            // DateTime.Now carries the time of day; the strip compares .Date values, so the time
            // does not affect which day is marked.
            SelectedStartDate = DateTime.Now.GetStartDayOfTheWeek();
            SelectedEndDate = DateTime.Now.GetEndDayOfTheWeek();
            SelectedDate = DateTime.Now.Date;
            LoadTeamScheduleCommand.Execute(null);
        }

        public ICommand SelectDayCommand => new Command<TeamScheduleWeekDay>(weekDay =>
        {
            // Drops taps while a load is running, so two loads do not interleave their results
            // into GroupedShifts.
            if (weekDay == null || IsBusy)
            {
                return;
            }
            SelectedDate = weekDay.CompleteDate;
            LoadTeamScheduleCommand.Execute(null);
        });

        /// <summary>
        /// Reads every page of the day's team schedule (a customer account's guard roster).
        /// </summary>
        public ICommand LoadTeamScheduleCommand => new Command(async () =>
        {
            IsBusy = true;
            try
            {
                var shifts = new List<EmployeeShiftModel>();
                var currentPage = 1;
                // Pages start at 1 and are read until an empty or null page arrives, or until the
                // collected count reaches TotalItemCount.
                while (true)
                {
                    // A customer account reads its guard roster, staff read the team schedule.
                    var page = UserDefaultsManager.IsCustomerAccount
                        ? await _employeeService.GetCustomerPortalAccountGuardRoster(SelectedDate, currentPage)
                        : await _employeeService.GetEmployeeTeamSchedule(SelectedDate, currentPage);
                    if (page?.Items == null || page.Items.Count == 0)
                    {
                        break;
                    }
                    shifts.AddRange(page.Items);
                    // For example, with TotalItemCount 45 and pages of 20, the counts after each
                    // page are 20, 40 and 45, so the loop stops after page 3 without asking for
                    // page 4.
                    if (shifts.Count >= page.TotalItemCount)
                    {
                        break;
                    }
                    currentPage++;
                }
                // Sorting before GroupBy matters because GroupBy keeps first-appearance order.
                // Groups are ordered by their earliest shift, and shifts within a group stay in
                // start-time order.
                GroupedShifts = shifts
                    .OrderBy(s => s.StartTime)
                    .GroupBy(s => new { s.LocationID, s.PositionID })
                    .Select(g =>
                    {
                        // The key holds only the ids, so the location and position names are taken
                        // from the group's first shift.
                        var group = new GroupedEmployeeShiftModel
                        {
                            LocationId = g.Key.LocationID,
                            LocationName = g.First().LocationName,
                            PositionId = g.Key.PositionID,
                            PositionName = g.First().PositionName
                        };
                        group.AddRange(g);
                        return group;
                    })
                    .ToList();
            }
            catch (Exception)
            {
                // Any failure, including no connection, just shows the empty state; no alert is
                // raised.
                GroupedShifts = new List<GroupedEmployeeShiftModel>();
            }
            finally
            {
                IsBusy = false;
            }
        });
    }
}
