/*
 * Drives the employee's list of digital occurrence logs for a one-week range, loading the site's
 * logs only while the employee is clocked in. InitialLoad fetches the employee status and records
 * IsClockedIn, while Reload reuses the clock-in record kept by the base class; both clear the list
 * and hand off to LoadManagedReports. That method swaps in a fresh infinite-scroll collection
 * whose loader pages through the service by cursor. GetAddDOLStatus separately decides which
 * screen adding a new log leads to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Helpers;
using GalbeRio.Views.Common.ComplianceForm.ViewModel;

namespace GalbeRio.Views.Common.DailyOccurenceLog.ViewModel
{
    public class EmployeeDigitalOccurenceLogViewModel : BaseDigitalOccurrenceViewModel
    {
        #region Fields

        /// <summary>
        /// Set after each page request and read by OnCanLoadMore; true only when the last page came
        /// back full, so a final page of exactly the page size still triggers one more request,
        /// which comes back short and stops paging.
        /// </summary>
        private bool _hasNextPage;

        private DateTime _selectedDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0, 0);
        private bool _isClockedIn = true;
        private DateTime _selectedStartDate;
        private bool _isGettingDOL;
        #endregion

        #region Properties
        /// <summary>
        /// Setting the start also raises change notices for SelectedEndDate and
        /// DisplayDatePickerText, because SelectedEndDate is a plain auto-property with no notice
        /// of its own, so bindings see a new end date only once the start is set.
        /// </summary>
        public DateTime SelectedStartDate
        {
            get
            {
                return _selectedStartDate;
            }

            set
            {
                _selectedStartDate = value;
                OnPropertyChanged(nameof(SelectedStartDate));
                OnPropertyChanged(nameof(SelectedEndDate));
                OnPropertyChanged(nameof(DisplayDatePickerText));
            }
        }

        public string DisplayDatePickerText
        {
            get
            {
                var text = $"{SelectedStartDate:MMM dd} - {SelectedEndDate:MMM dd}";
                return text;
            }
            
        }

        public DateTime SelectedEndDate { get; set; }

        public DateTime SelectedDate
        {
            get
            {
                return _selectedDate;
            }

            set
            {
                _selectedDate = value;
                OnPropertyChanged(nameof(SelectedDate));
            }
        }

        public bool IsClockedIn
        {
            get { return _isClockedIn; }

            set
            {
                _isClockedIn = value;

                OnPropertyChanged(nameof(IsClockedIn));
            }
        }

        public bool IsGettingDOL
        {
            get { return _isGettingDOL; }

            set
            {
                _isGettingDOL = value; OnPropertyChanged(nameof(IsGettingDOL));
            }
        }

        public DateTime WeekPickerMinimumDate
        {
            get
            {
                return DateTime.Now.AddDays(Constants.DigitalOccurrenceLog.DIGITAL_OCCURRENCE_MINIMUMDATE_RANGE);
            }
        }

        #endregion

        public EmployeeDigitalOccurenceLogViewModel(IDigitalOccurenceService occurenceService, IDialogService dialogService, IIncidentReportFormService incidentReportFormService, IEmployeeService employeeService) : base(occurenceService, dialogService, incidentReportFormService, employeeService)
        {
            SelectedStartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0, 0).GetStartTime();
            SelectedEndDate = SelectedStartDate.GetEndDayOfTheWeek();

            CheckFailedReportBanner(false);
        }

        /// <summary>
        /// Refresh path: clears the list, then loads only if the base class's clock-in record
        /// exists and says clocked in; it makes no status request and leaves IsClockedIn unchanged.
        /// </summary>
        public void Reload()
        {
            DigitalOccurenceLogs.Clear();

            if (_employeeClockIn == null || !_employeeClockIn.IsClockedIn)
                return;

            LoadManagedReports(_employeeClockIn);
        }

        /// <summary>
        /// async void, so callers cannot await it; the list is cleared before the status request,
        /// and when the employee is not clocked in it stays empty.
        /// </summary>
        public async void InitialLoad()
        {
            DigitalOccurenceLogs.Clear();

            var employeeStatus = await GetEmployeeStatus();

            IsClockedIn = employeeStatus.IsClockedIn;

            if (!employeeStatus.IsClockedIn)
                return;

            LoadManagedReports(employeeStatus);
        }

        /// <summary>
        /// Returns at once; the work is queued on the UI thread so the busy flag and the collection
        /// swap happen there.
        /// </summary>
        public void LoadManagedReports(EmployeeClockIn status)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    IsGettingDOL = true;

                    // A new collection replaces the old one on each call, and the loader reads
                    // DigitalOccurenceLogs through the property, so its cursor always comes from
                    // the collection now bound.
                    DigitalOccurenceLogs = new InfiniteScrollCollection<ManagerDigitalOccurenceItemViewModel>
                    {
                        OnLoadMore = async () =>
                    {
                        var list = new List<ManagerDigitalOccurenceItemViewModel>();

                        // Null on the first page, so null date and id are sent; later pages pass
                        // the last item's creation date and id as the cursor.
                        var lastItem = DigitalOccurenceLogs.LastOrDefault();

                        // DateTime.MaxValue.TimeOfDay gives 23, 59, 59 and 999 here, so any
                        // selected end day becomes that day at 23:59:59.999 and the range covers
                        // the whole last day.
                        var endDate = new DateTime(SelectedEndDate.Year, SelectedEndDate.Month, SelectedEndDate.Day, DateTime.MaxValue.TimeOfDay.Hours, DateTime.MaxValue.TimeOfDay.Minutes, DateTime.MaxValue.TimeOfDay.Seconds, DateTime.MaxValue.TimeOfDay.Milliseconds);

                        var result = await _digitalOccurenceService.GetSiteDigitalOccurenceLogs(UserDefaultsManager.CurrentUserEmployeeId, UserDefaultsManager.CurrentUserCompanyId, lastItem?.DigitalOccurenceLog?.DateCreated, lastItem?.DigitalOccurenceLog?.Id, SelectedStartDate, endDate, status.PositionID, status.LocationID);

                        _hasNextPage = result.Count == Constants.PAGINATION_PAGE_SIZE;

                        list = result.Select(i => new ManagerDigitalOccurenceItemViewModel(i, _digitalOccurenceService, _dialogService)).ToList();

                        return list;
                    },
                        OnCanLoadMore = () => _hasNextPage
                    };

                    // Only this first page load runs inside the try; pages requested later by
                    // scrolling run in OnLoadMore outside these handlers.
                    await DigitalOccurenceLogs.LoadMoreAsync();


                }
                catch (ApiValidationException apiException)
                {
                    var validationResult = apiException.GetValidationResult();

                    await _dialogService.ShowFailedDisplayAlertView(validationResult.Message, validationResult.Code, false);
                }
                catch (NoInternetException ex)
                {
                    await _dialogService.ShowNoInternetExceptionAlertView();
                }
                catch (Exception e)
                {

                    var message = new Dictionary<string, string>
                    {
                        {GalbeRio.Common.Constants.ANALYTICS_METHOD_KEY, "EmployeeDigitalOccurenceLogViewModel.LoadManagedReports"}
                    };

                    Crashes.TrackError(e, message);

                    await _dialogService.ShowFailedDisplayAlertView(false);
                }
                finally
                {
                    IsGettingDOL = false;
                }
            });
        }

        /// <summary>
        /// Checks run in a fixed order: a cached occurrence report gives Resend; a company without
        /// the mobile timeclock gets SiteList with no status request; otherwise clocked in gives
        /// DOLTemplate, and when not clocked in the clock-in requirement setting picks
        /// ClockInRequired over SiteList.
        /// </summary>
        public async Task<EmployeeStatus> GetAddDOLStatus()
        {
            if (await CachedData.Instance.CachedIncidentReport.OccurrenceReport() != null)
                return (EmployeeStatus.Resend);

            if (!CachedData.Instance.CompanyConfig.MobileTimeclockEnabled)
                return (EmployeeStatus.SiteList);

            var employeeStatus = await GetEmployeeStatus();

            if (CachedData.Instance.CompanyConfig.IncidentReportRequiredClockInEnabled)
                return (employeeStatus.IsClockedIn) ? EmployeeStatus.DOLTemplate : EmployeeStatus.ClockInRequired;
            else
                return (employeeStatus.IsClockedIn) ? EmployeeStatus.DOLTemplate : EmployeeStatus.SiteList;
        }

        public ICommand RefreshCommand => new Command(() =>
        {
            IsRefreshing = true;

            Reload();

            IsRefreshing = false;
        });

        public ICommand UpdateShowToCustomerCommand => new Command(async (item) =>
        {
            await (item as ManagerDigitalOccurenceItemViewModel).UpdateShowToCustomerStatus();
        });
    }
}
