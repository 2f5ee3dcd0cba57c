/*
 * Loads one customer's schedule for the selected day: the company's schedule settings and day
 * notes, then every page of shifts. LoadContextCommand, also exposed as RefreshCommand, runs both
 * steps in that order; ReloadListCommand runs only the shift step. After the list is replaced each
 * row starts its own background detail load, so rows show first and gain conflicts and sharing
 * state later. Both steps catch their own errors and show an alert, so a failed settings load
 * still lets the shifts load. HasNoShifts depends on IsBusy and Shifts, which is why the commands
 * raise it again after clearing IsBusy.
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
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Helpers;

namespace GalbeRio.ViewModels.ManagerSchedule
{
    /// <summary>
    /// The shifts of one customer on the selected day, with the day's notes and the customer's
    /// schedule settings.
    /// </summary>
    public class ManagerSchedulePageViewModel : BaseViewModel
    {
        readonly IScheduleService _scheduleService;
        readonly ICompanyService _companyService;
        readonly IDialogService _dialogService;

        public AssignedLocationModel Customer { get; }

        /// <summary>
        /// Starts at today; the page changes it before running RefreshCommand, since every request
        /// reads the day from here.
        /// </summary>
        DateTime _selectedDateTime = DateTime.Today;
        public DateTime SelectedDateTime
        {
            get { return _selectedDateTime; }
            set
            {
                _selectedDateTime = value;
                OnPropertyChanged(nameof(SelectedDateTime));
            }
        }

        List<ManagerScheduleItemViewModel> _shifts = new List<ManagerScheduleItemViewModel>();
        public List<ManagerScheduleItemViewModel> Shifts
        {
            get { return _shifts; }
            set
            {
                _shifts = value;
                OnPropertyChanged(nameof(Shifts));
                OnPropertyChanged(nameof(HasNoShifts));
            }
        }

        /// <summary>
        /// Stays false while a load runs, so the empty message is not shown before the shifts
        /// arrive.
        /// </summary>
        public bool HasNoShifts => !IsBusy && Shifts.Count == 0;

        bool _hasSubcontractorSharing;
        public bool HasSubcontractorSharing
        {
            get { return _hasSubcontractorSharing; }
            set
            {
                _hasSubcontractorSharing = value;
                OnPropertyChanged(nameof(HasSubcontractorSharing));
            }
        }

        bool _isNotesEnabled;
        public bool IsNotesEnabled
        {
            get { return _isNotesEnabled; }
            set
            {
                _isNotesEnabled = value;
                OnPropertyChanged(nameof(IsNotesEnabled));
            }
        }

        ScheduleNoteModel _scheduleDayNote;
        /// <summary>
        /// The day note shown on the schedule; null when the day has none.
        /// </summary>
        public ScheduleNoteModel ScheduleDayNote
        {
            get { return _scheduleDayNote; }
            set
            {
                _scheduleDayNote = value;
                OnPropertyChanged(nameof(ScheduleDayNote));
            }
        }

        int _dayNotesCount;
        public int DayNotesCount
        {
            get { return _dayNotesCount; }
            set
            {
                _dayNotesCount = value;
                OnPropertyChanged(nameof(DayNotesCount));
            }
        }

        public ManagerSchedulePageViewModel(AssignedLocationModel customer, IScheduleService scheduleService, ICompanyService companyService, IDialogService dialogService)
        {
            Customer = customer;
            _scheduleService = scheduleService;
            _companyService = companyService;
            _dialogService = dialogService;
        }

        /// <summary>
        /// Loads the schedule settings and day notes, then the shifts, for the selected day.
        /// </summary>
        public ICommand LoadContextCommand => new Command(async () =>
        {
            // A second load while one runs is dropped.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            await GetManagerScheduleConfig();
            await LoadShifts();
            IsBusy = false;
            // The Shifts setter raised HasNoShifts while IsBusy was still true, so it is raised
            // again to let an empty day show its message.
            OnPropertyChanged(nameof(HasNoShifts));
        });

        /// <summary>
        /// Reloads everything for a newly selected day.
        /// </summary>
        public ICommand RefreshCommand => LoadContextCommand;

        /// <summary>
        /// Reloads only the shift list, after a shift was added, edited, deleted or published.
        /// </summary>
        public ICommand ReloadListCommand => new Command(async () =>
        {
            IsBusy = true;
            // Settings and notes are kept; only the shift pages are fetched again.
            await LoadShifts();
            IsBusy = false;
            OnPropertyChanged(nameof(HasNoShifts));
        });

        public async Task GetManagerScheduleConfig()
        {
            try
            {
                // The day is sent as its first and last second, for example 00:00:00 to 23:59:59
                // on the selected date.
                var config = await _companyService.GetManagerScheduleCompanyConfig(UserDefaultsManager.CurrentUserCompanyId, Customer.LocationId, SelectedDateTime.Date, SelectedDateTime.Date.AddDays(1).AddSeconds(-1));
                if (config == null)
                {
                    // No config leaves the previous settings and note in place.
                    return;
                }

                IsNotesEnabled = config.IsNotesEnabled;
                ScheduleDayNote = config.ScheduleDayNote;
                DayNotesCount = config.DayNotesCount;
                HasSubcontractorSharing = config.HasSubcontractorSharing;
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
        }

        /// <summary>
        /// Fetches every page of the day's shifts; the list is replaced only once all pages are in.
        /// </summary>
        async Task LoadShifts()
        {
            try
            {
                var shifts = new List<EmployeeShiftModel>();
                // Pages are counted from 0, and the next number comes from the page the server
                // reports.
                var currentPage = 0;
                while (true)
                {
                    var result = await _scheduleService.GetManagerShiftsByCustomer(Customer.LocationId, UserDefaultsManager.CurrentUserEmployeeId, SelectedDateTime.Date, SelectedDateTime.Date.AddDays(1).AddSeconds(-1), currentPage);
                    // Stops on a null or empty page, so a missing result or a page past the end
                    // ends the loop.
                    if (result?.Items == null || result.Items.Count == 0)
                    {
                        break;
                    }

                    shifts.AddRange(result.Items);
                    // Stops once the gathered count reaches the server's total: with 45 shifts and
                    // 20 per page, pages 0, 1 and 2 give 20, 40 and 45 items, and the third ends
                    // it.
                    if (shifts.Count >= result.TotalItemCount)
                    {
                        break;
                    }

                    currentPage = result.Page + 1;
                }

                // Rows are ordered by start time; Shifts is set before the detail loads start so
                // the rows appear first.
                var items = shifts.OrderBy(s => s.StartTime).Select(s => new ManagerScheduleItemViewModel(s, _scheduleService)).ToList();
                Shifts = items;
                items.ForEach(item => item.LoadSupplementaryDetails());
            }
            catch (NoInternetException)
            {
                // An error on any page leaves the previous Shifts list untouched.
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
        }
    }
}
