/*
 * Lists incident reports for one selected day and offers a strip of weekdays to pick that day
 * from. The constructor sets the week bounds and calls GetSubmittedReportsBySite, which installs
 * an infinite-scroll collection. Its load callback fetches a page for SelectedDate, through the
 * position-based call on customer accounts or the site-based call otherwise, and updates the
 * paging counters. Picking a weekday or refreshing clears the collection, resets the counters and
 * reloads through the same callback, which reads SelectedDate at call time. Tapping a report
 * raises NavigateToCheckReport with an UpdateCompliancePage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;
using Xamarin.Forms.Extended;
using Microsoft.AppCenter.Crashes;
using GalbeRio.Common.Models;
using GalbeRio.CustomViews;

namespace GalbeRio.Views.Common.ComplianceForm.ViewModel
{
    public class SiteIncidentReportListViewModel : BaseViewModel
    {
        #region Variables
        public EventHandler<BaseContentPage> NavigateToCheckReport;
        readonly IIncidentReportFormService _incidentReportFormService;
        readonly IDialogService _dialogService;
        readonly string LOAD_LIST_MESSAGE = "Getting Incident Reports...";
        /// <summary>
        /// Starts at today's midnight. WeekDays marks a day active by exact DateTime equality, so
        /// this value and the strip dates must share the same time of day.
        /// </summary>
        DateTime _selectedDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0, 0);
        /// <summary>
        /// Next page index to request. A value of 0 marks a first load, which shows the full-page
        /// busy state and sets the empty-list indicators.
        /// </summary>
        int _currentPage = 0;
        int _totalItemCount = 0;
        int _positionId;

        InfiniteScrollCollection<ComplianceSubmitted> _compliances = new InfiniteScrollCollection<ComplianceSubmitted>();

        /// <summary>
        /// Raises no change of its own. Bindings learn of a new end date only through the
        /// SelectedStartDate setter's notifications.
        /// </summary>
        public DateTime SelectedEndDate { get; set; }
        public DateTime SelectedStartDate
        {
            get { return _selectedStartDate; }
            set
            {
                _selectedStartDate = value;

                OnPropertyChanged("SelectedStartDate");
                OnPropertyChanged("SelectedEndDate");
                OnPropertyChanged("DisplayDatePickerText");
                OnPropertyChanged("WeekDays");
            }
        }

        public string DisplayDatePickerText => $"{SelectedStartDate:MMM dd} - {SelectedEndDate:MMM dd}";


        bool _isRefreshing;

        string _placeHolderMessage;
        bool _isLoadMore;
        bool _isClockedIn = true;
        bool _hasEmptyList;

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { _isRefreshing = value; OnPropertyChanged("IsRefreshing"); }
        }

        /// <summary>
        /// Rebuilt on every read from the dates between the start and end bounds. Setting
        /// SelectedStartDate or SelectedDate re-announces it, which refreshes the active marker.
        /// </summary>
        public List<TeamScheduleWeekDay> WeekDays
        {
            get
            {
                return new List<TeamScheduleWeekDay>(
                    Utils.AllDatesBetween(SelectedStartDate, SelectedEndDate)
                    .Select(d => new TeamScheduleWeekDay
                    {
                        CompleteDate = d,
                        IsActive = SelectedDate == d
                    }
                    ));
            }
        }
        public DateTime SelectedDate
        {
            get => _selectedDate;
            set
            {
                _selectedDate = value;
                OnPropertyChanged("SelectedDate");
                OnPropertyChanged("WeekDays");
            }
        }

        public InfiniteScrollCollection<ComplianceSubmitted> Compliances
        {
            get => _compliances;
            set
            {
                _compliances = value;
                _compliances.CollectionChanged += (s, e) => OnPropertyChanged("HasComplianceItemBySite");
                OnPropertyChanged("Compliances");
                OnPropertyChanged("HasComplianceItemBySite");
            }
        }
        public bool HasComplianceItemBySite
        {
            get => Compliances.Count > 0;
        }
        public string PlaceHolderMessage
        {
            get
            {
                return _placeHolderMessage;
            }
            set
            {
                _placeHolderMessage = value;
                OnPropertyChanged("PlaceHolderMessage");
            }
        }
        public bool IsLoadMore
        {
            get
            {
                return _isLoadMore;
            }
            set
            {
                _isLoadMore = value;
                OnPropertyChanged("IsLoadMore");
            }
        }

        /// <summary>
        /// Hidden while loading; otherwise shown when the last site query reported the user as not
        /// clocked in. The IsClockedIn setter does not announce this property, so OnLoadMore's
        /// finally does.
        /// </summary>
        public bool IsNeedClockedInMessageVisible
        {
            get => IsBusy ? false : !IsClockedIn;
        }

        public bool IsClockedIn
        {
            get => _isClockedIn; set
            {
                _isClockedIn = value;
                OnPropertyChanged("IsClockedIn");
            }
        }

        public bool IsCustomer { get { return UserDefaultsManager.IsCustomerAccount; } }

        DateTime _selectedStartDate;

        public bool HasEmptyList
        {
            get => _hasEmptyList;
            set
            {
                _hasEmptyList = value;
                OnPropertyChanged("HasEmptyList");
            }
        }
        #endregion
        #region Constructor  
        /// <summary>
        /// positionId is read only on customer accounts. The end date is derived from the start
        /// date, so the start is assigned first.
        /// </summary>
        public SiteIncidentReportListViewModel(IIncidentReportFormService incidentReportFormService, IDialogService dialogService, int positionId = 0)
        {
            _incidentReportFormService = incidentReportFormService;
            _dialogService = dialogService;
            _positionId = positionId;
            SelectedStartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0, 0).GetStartTime();
            SelectedEndDate = SelectedStartDate.GetEndDayOfTheWeek();
            GetSubmittedReportsBySite();
        }
        #endregion
        #region Call Backs
        /// <summary>
        /// Reuses the existing collection and its OnLoadMore. Resetting _totalItemCount keeps a
        /// stale total from allowing more pages if the first reload fails.
        /// </summary>
        public async Task ReloadIncidentReports()
        {
            Compliances.Clear();
            _currentPage = 0;
            _totalItemCount = 0;
            await Compliances.LoadMoreAsync();
        }

        public void GetSubmittedReportsBySite()
        {
            Device.BeginInvokeOnMainThread(() =>
            {

                Compliances = new InfiniteScrollCollection<ComplianceSubmitted>
                {
                    OnLoadMore = async () =>
                    {
                        // Full-page busy only on the first page; later pages use the IsLoadMore
                        // footer instead.
                        this.IsBusy = this.IsBusy || _currentPage == 0;
                        PlaceHolderMessage = LOAD_LIST_MESSAGE;
                        var items = new List<ComplianceSubmitted>();

                        this.IsLoadMore = _currentPage != 0;
                        try
                        {
                            if (IsCustomer)
                                items = await LoadSumittedListBySiteNoTimeClock(_positionId, _currentPage);
                            else
                                items = await LoadSumittedListBySite(_currentPage);
                        }
                        catch (NoInternetException)
                        {
                            await _dialogService.ShowNoInternetExceptionAlertView();
                        }
                        catch (Exception ex)
                        {
                            Crashes.TrackError(ex, new Dictionary<string, string>() { { GalbeRio.Common.Constants.ANALYTICS_METHOD_KEY, "ComplianceViewModel.GetSubmittedReports" } });
                            await _dialogService.ShowDisplayAlertView(GalbeRio.Common.Constants.ALERTVIEW_FAILED_TITLE,
                                                                   GalbeRio.Common.Constants.ALERTVIEW_FAILED_MESSAGE,
                                                                   GalbeRio.Common.Constants.ALERTVIEW_OK, false);
                        }
                        finally
                        {
                            this.IsBusy = false;
                            this.IsLoadMore = false;
                            // Announced here because the property depends on IsBusy and
                            // IsClockedIn, whose setters do not announce it.
                            OnPropertyChanged("IsNeedClockedInMessageVisible");
                        }

                        // After a failure this list is empty and the counters are unchanged. On a
                        // first load _totalItemCount therefore stays 0, and no further page is
                        // requested.
                        return items;
                    },
                    OnCanLoadMore = () => Compliances.Count < _totalItemCount
                };

                // Not awaited; OnLoadMore handles its own errors.
                Compliances.LoadMoreAsync();
            });
        }

        /// <summary>
        /// When the user is not clocked in, or PaginatedSites is null, this returns an empty page
        /// without moving the counters. The IsClockedIn value set here drives the clock-in message.
        /// HasEmptyList becomes true only for an empty first page.
        /// </summary>
        async Task<List<ComplianceSubmitted>> LoadSumittedListBySite(int currentPage)
        {
            var submittedListBySite = await _incidentReportFormService.GetSubmittedReportsBySite(SelectedDate, currentPage);
            IsClockedIn = submittedListBySite.IsClockedIn;
            if (!IsClockedIn)
                return new List<ComplianceSubmitted>();

            if (submittedListBySite.PaginatedSites == null)
            {
                return new List<ComplianceSubmitted>();
            }
            HasEmptyList = _currentPage == 0 && submittedListBySite.PaginatedSites.Items.Count() == 0;

            _currentPage = submittedListBySite.PaginatedSites.Page + 1;
            _totalItemCount = submittedListBySite.PaginatedSites.TotalItemCount;
            return submittedListBySite.PaginatedSites.Items;
        }

        /// <summary>
        /// A null response yields an empty page without moving the counters. An empty first page
        /// replaces the loading placeholder with the no-report message. IsClockedIn is not touched
        /// here.
        /// </summary>
        async Task<List<ComplianceSubmitted>> LoadSumittedListBySiteNoTimeClock(int position, int currentPage)
        {
            var submittedListBySite = await _incidentReportFormService.GetComplianceByPosition(position, SelectedDate, currentPage);

            if (submittedListBySite == null)
                return new List<ComplianceSubmitted>();

            if (_currentPage == 0 && submittedListBySite.Items.Count() == 0)
                PlaceHolderMessage = GalbeRio.Common.Constants.INCIDENT_NO_REPORT;

            _currentPage = submittedListBySite.Page + 1;
            _totalItemCount = submittedListBySite.TotalItemCount;

            return submittedListBySite.Items;
        }

        /// <summary>
        /// Builds the check page on the main thread and passes it to NavigateToCheckReport; nothing
        /// happens if no handler is attached.
        /// </summary>
        public void CheckReport(ComplianceSubmitted complianceSubmitted)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var updatePage = new UpdateCompliancePage(complianceSubmitted, true);

                NavigateToCheckReport?.Invoke(null, updatePage);
            });
        }


        #endregion

        #region Command
        /// <summary>
        /// The parameter must be a TeamScheduleWeekDay. SelectedDate is set before reloading so the
        /// loaders query the newly picked day.
        /// </summary>
        public ICommand WeekDaySelectCommand
        {
            get
            {
                return new Command(async (obj) =>
                {
                    var selectedweek = obj as TeamScheduleWeekDay;

                    SelectedDate = selectedweek.CompleteDate;
                    await ReloadIncidentReports();

                });
            }
        }
        /// <summary>
        /// Wraps a reload of the current SelectedDate in the IsRefreshing flag.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new Command(async () =>
                {
                    this.IsRefreshing = true;
                    await ReloadIncidentReports();
                    this.IsRefreshing = false;
                });
            }
        }

        #endregion
    }
}
