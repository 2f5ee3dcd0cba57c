/*
 * Drives a paged list of submitted incident reports and the entry point for starting a new one.
 * The constructor calls GetSubmittedReports, which installs an infinite-scroll collection. Its
 * load callback fetches one server page, merges it with locally cached failed reports through
 * IncidentReportCachingUtility, and advances the paging counters. ReloadComplianceList resets
 * those counters and reuses the same callback for searches and pull-to-refresh. CheckReport sends
 * a tapped report to the add or edit flow, and AddReport picks a template page, the site list or
 * an alert from account type, company config and clock-in state.
 */
using Microsoft.AppCenter.Crashes;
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
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;
using Xamarin.Forms.Extended;
using GalbeRio.CustomViews;

namespace GalbeRio.Views.Common.ComplianceForm.ViewModel
{
    public class IncidentReportListViewModel : BaseViewModel
    {
        public EventHandler<ComplianceSubmitted> NavigateToAddReport;
        public EventHandler<ComplianceSubmitted> NavigateToEditReport;
        public EventHandler<BaseContentPage> NavigateToReportTemplate;
        public EventHandler NavigateToSiteList;

        readonly string LOAD_LIST_MESSAGE = "Getting Incident Reports...";
        readonly string LOAD_TIME_IN_STATUS = "Validating On-Site...";
        /// <summary>
        /// GetSubmittedReports replaces this on the main thread; until then, this empty instance
        /// lets HasComplianceItem read a count instead of a null collection.
        /// </summary>
        InfiniteScrollCollection<ComplianceSubmitted> _compliances = new InfiniteScrollCollection<ComplianceSubmitted>();
        readonly IIncidentReportFormService _incidentReportFormService;
        readonly IEmployeeService _employeeService;
        IDialogService _dialogService;
        /// <summary>
        /// Index of the next server page to request. A value of 0 marks a first load, which
        /// restarts _loadedServerItemCount and can switch HasMysiteAvailable off.
        /// </summary>
        int _currentPage = 0;
        int _totalItemCount = 0;
        /// <summary>
        /// Running total of items the server has returned across pages. It is kept apart from
        /// Compliances.Count because the cached-report merge changes the list size.
        /// </summary>
        int _loadedServerItemCount = 0;
        PositionModel _position;
        bool _hasMysiteAvailable = true;
        public bool isCheckingExistingReports = false;
        bool _isRefreshing;
        string _searchString;
        string _placeHolderMessage;
        bool _isLoadMore;

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { _isRefreshing = value; OnPropertyChanged("IsRefreshing"); }
        }
        public string SearchString
        {
            get { return _searchString; }
            set { _searchString = value; OnPropertyChanged("SearchString"); }
        }

        /// <summary>
        /// The setter hooks CollectionChanged, so HasComplianceItem is re-announced when items are
        /// appended or the list is cleared, not only when the whole collection is swapped.
        /// </summary>
        public InfiniteScrollCollection<ComplianceSubmitted> Compliances
        {
            get => _compliances;
            set
            {
                _compliances = value;
                _compliances.CollectionChanged += (s, e) => OnPropertyChanged("HasComplianceItem");
                OnPropertyChanged("Compliances");
                OnPropertyChanged("HasComplianceItem");
            }
        }
        public bool HasComplianceItem
        {
            get => Compliances.Count > 0;
        }

        public bool IsCustomer { get { return UserDefaultsManager.IsCustomerAccount; } }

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


        public bool HasMysiteAvailable
        {
            get { return _hasMysiteAvailable; }
            set
            {
                _hasMysiteAvailable = value;
                OnPropertyChanged("HasMysiteAvailable");
            }
        }

        /// <summary>
        /// On customer accounts LoadSumittedList reads positionModel.Id, so customer callers need
        /// to pass a position. Loading starts from here straight away.
        /// </summary>
        public IncidentReportListViewModel(IIncidentReportFormService incidentReportService,
                                           IEmployeeService employeeService,
                                           IDialogService dialogService,
                                           PositionModel positionModel = null)
        {
            _incidentReportFormService = incidentReportService;
            _position = positionModel;
            _dialogService = dialogService;
            _employeeService = employeeService;
            GetSubmittedReports();
        }
        /// <summary>
        /// Builds a fresh collection on the main thread, wires its callbacks to this view model's
        /// counters, then asks for the first page.
        /// </summary>
        public void GetSubmittedReports()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Compliances = new InfiniteScrollCollection<ComplianceSubmitted>
                {
                    OnLoadMore = async () =>
                    {
                        // Shows the full-page busy state for the first page, or keeps it if a
                        // caller such as ReloadComplianceList already set it. Later pages show
                        // only the IsLoadMore footer.
                        this.IsBusy = this.IsBusy || _currentPage == 0;
                        PlaceHolderMessage = LOAD_LIST_MESSAGE;
                        var items = new List<ComplianceSubmitted>();

                        this.IsLoadMore = true;
                        try
                        {
                            var submittedReport = await LoadSumittedList(_currentPage);
                            // Counted before the merge, which removes server reports that have a
                            // cached copy from this same list.
                            _loadedServerItemCount = (_currentPage == 0 ? 0 : _loadedServerItemCount) + submittedReport.Items.Count();
                            // The merged list, not the raw server page, is what the collection
                            // receives. The second argument is true only for the first page.
                            items = await IncidentReportCachingUtility.LoadFailedReports(submittedReport.Items, _currentPage == 0,ReportType.All);
                            // An empty first page switches HasMysiteAvailable off. A non-empty
                            // page, or any later page, switches it back on.
                            HasMysiteAvailable = _currentPage == 0 && submittedReport.Items.Count() == 0 ? false : true;
                            // Follows the page number returned by the server, so a response for
                            // page 2 leads to a request for page 3 next.
                            _currentPage = submittedReport.Page + 1;
                            // OnCanLoadMore compares the loaded server item count with this total, so paging
                            // stops once every reported item is shown. If a load fails, the total
                            // stays 0 and no further page is requested.
                            _totalItemCount = submittedReport.TotalItemCount;
                        }
                        catch (NoInternetException)
                        {
                            // No counter moves on failure, so a later scroll or reload asks for
                            // the same page again.
                            await _dialogService.ShowDisplayAlertView(GalbeRio.Common.Constants.ALERTVIEW_FAILED_TITLE,
                                                   GalbeRio.Common.Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE,
                                                   GalbeRio.Common.Constants.ALERTVIEW_OK, false);
                        }
                        catch (Exception ex)
                        {
                            // Logs to App Center with this method's name as the analytics key
                            // before alerting.
                            Crashes.TrackError(ex, new Dictionary<string, string>() { { GalbeRio.Common.Constants.ANALYTICS_METHOD_KEY, "IncidentReportListViewModel.GetSubmittedReports" } });
                            await _dialogService.ShowDisplayAlertView(GalbeRio.Common.Constants.ALERTVIEW_FAILED_TITLE,
                                                                   GalbeRio.Common.Constants.ALERTVIEW_FAILED_MESSAGE,
                                                                   GalbeRio.Common.Constants.ALERTVIEW_OK, false);
                        }
                        finally
                        {
                            this.IsBusy = false;
                            this.IsLoadMore = false;
                        }

                        // After a failure this list is still empty, so the collection gains
                        // nothing.
                        return items;
                    },
                    OnCanLoadMore = () => _loadedServerItemCount < _totalItemCount
                };

                // Not awaited; OnLoadMore handles its own errors with alerts.
                Compliances.LoadMoreAsync();
            });
        }

        /// <summary>
        /// Customers are listed by the constructor's position, with no search filter. Other
        /// accounts call GetSubmittedtReports with SearchString. A null Items list raises a failed
        /// alert and switches HasMysiteAvailable off, and the pagination object is still returned.
        /// </summary>
        async Task<Pagination<ComplianceSubmitted>> LoadSumittedList(int currentPage)
        {
            Pagination<ComplianceSubmitted> compliancePagination;
            if (IsCustomer)
            {
                compliancePagination = await _incidentReportFormService.GetSubmittedReportsBySiteNoTimeClock(_position.Id, currentPage);
            }
            else
            {
                compliancePagination = await _incidentReportFormService.GetSubmittedtReports(currentPage, SearchString);
            }

            if (compliancePagination.Items == null)
            {
                await _dialogService.ShowDisplayAlertView(GalbeRio.Common.Constants.ALERTVIEW_FAILED_TITLE, GalbeRio.Common.Constants.ALERTVIEW_FAILED_MESSAGE, GalbeRio.Common.Constants.ALERTVIEW_OK, false);
                this.HasMysiteAvailable = false;
            }

            return compliancePagination;
        }

        /// <summary>
        /// Restarts from the first page under a new search string and refills the existing
        /// collection, reusing the OnLoadMore callback from GetSubmittedReports. Exceptions end the
        /// reload quietly here, while OnLoadMore shows alerts for its own errors.
        /// </summary>
        public async Task ReloadComplianceList(string searchString)
        {
            this.IsBusy = true;
            try
            {
                this.SearchString = searchString;
                // Without clearing, the first-page results would be appended below the rows from
                // the previous search.
                this.Compliances.Clear();
                this._currentPage = 0;
                this.PlaceHolderMessage = LOAD_LIST_MESSAGE;
                await Compliances.LoadMoreAsync();
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                this.IsBusy = false;
            }
        }
        /// <summary>
        /// Only reports still waiting to upload are blocked; every other status can be opened.
        /// </summary>
        public bool IsCheckReportEnabled(IncidentReporUploadStatus uploadStatus)
        {
            if (uploadStatus == IncidentReporUploadStatus.Pending)
                return false;

            return true;
        }

        /// <summary>
        /// Traces: ComplianceID 0 with NotificationID 5 opens the add flow. ComplianceID 7 with
        /// NotificationID 0 is blocked when a cached copy of report 7 exists, and otherwise opens
        /// the edit flow. Both IDs non-zero, or both zero, also fall through to edit.
        /// </summary>
        public void CheckReport(ComplianceSubmitted complianceSubmitted, bool isEditabe)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!IsCheckReportEnabled(complianceSubmitted.UploadStatus))
                {
                    await _dialogService.ShowFailedDisplayAlertView(GalbeRio.Common.Constants.ALERTVIEW_PENDING_UPLOAD, false);
                    return;
                }
                var existingReportBoolean = await CachedData.Instance.CachedIncidentReport.CheckExistingReport(complianceSubmitted.ComplianceID);
                if (complianceSubmitted.ComplianceID != 0 && complianceSubmitted.NotificationID == 0 && existingReportBoolean)
                {
                    await _dialogService.ShowFailedDisplayAlertView(GalbeRio.Common.Constants.ALERTVIEW_EXISTING_REPORT, false);
                    return;
                }

                // A notification without a compliance record has nothing to edit yet, so the
                // tapped item goes to the add flow.
                if (complianceSubmitted.NotificationID != 0 && complianceSubmitted.ComplianceID == 0)
                {
                    NavigateToAddReport?.Invoke(null, complianceSubmitted);
                    return;
                }
                NavigateToEditReport?.Invoke(null, complianceSubmitted);
            });
        }

        /// <summary>
        /// Customer accounts decide from company config alone. Other accounts first fetch their
        /// clock-in record and classify it. For customers, GetEmployeeStatusCustomer's finally has
        /// already cleared IsBusy before the switch runs. The last line clears it for every path.
        /// </summary>
        public async Task AddReport()
        {
            PlaceHolderMessage = LOAD_TIME_IN_STATUS;
            IsBusy = true;
            // For client accounts this stays a blank object; the TemplateList case below uses
            // the position passed to the constructor instead.
            var result = new EmployeeClockIn();
            EmployeeStatus employeeStatus;
            if (IsCustomer)
                employeeStatus = GetEmployeeStatusCustomer();
            else
            {
                result = await GetEmployeeShiftStatus();
                employeeStatus = GetEmployeeStatus(result);
            }


            switch (employeeStatus)
            {
                case EmployeeStatus.Ineligible:
                    await _dialogService.ShowFailedDisplayAlertView(GalbeRio.Common.Constants.ALERTVIEW_COMPLIANCE_EMPLOYEE_STATUS_INELIGIBLE_MESSAGE, false);
                    break;
                // Non-customers reach this case only when IsClockedIn is not false.
                // PositionID.Value needs the clock-in record to carry a position.
                case EmployeeStatus.TemplateList:
                    // The template page is opened for the position and site where the worker is
                    // clocked in, or for the constructor's position on client accounts.
                    var selectTemplateList = new ComplianceTemplateListPage(IsCustomer ? _position : new PositionModel
                    {
                        Id = result.PositionID.Value,
                        Name = result.PositionName,
                        CustomerID = result.LocationID,
                        CustomerName = result.LocationName
                    }, false, true);
                    NavigateToReportTemplate?.Invoke(null, selectTemplateList);
                    break;
                case EmployeeStatus.SiteList:
                    NavigateToSiteList?.Invoke(null, null);
                    break;
                case EmployeeStatus.ClockInRequired:
                    await _dialogService.ShowFailedDisplayAlertView(GalbeRio.Common.Constants.ALERTVIEW_COMPLIANCE_EMPLOYEE_STATUS_CLOCKED_OUT_MESSAGE, false);
                    break;
                case EmployeeStatus.Unknown:
                    await _dialogService.ShowFailedDisplayAlertView(GalbeRio.Common.Constants.ALERTVIEW_FAILED_MESSAGE, false);
                    break;
            }

            IsBusy = false;
        }

        /// <summary>
        /// The method is synchronous, so its alerts are posted to the main thread instead of
        /// awaited. It returns TemplateList only when EnableIncidentReport is exactly true, and
        /// Ineligible for any other value. If reading the config throws, it returns Unknown, which
        /// AddReport answers with the failed alert.
        /// </summary>
        public EmployeeStatus GetEmployeeStatusCustomer()
        {
            try
            {
                PlaceHolderMessage = LOAD_TIME_IN_STATUS;
                IsBusy = true;
                var hasIncidentReport = CachedData.Instance.CompanyConfig.EnableIncidentReport;
                if (hasIncidentReport == true)
                    return EmployeeStatus.TemplateList;

                return EmployeeStatus.Ineligible;
            }
            catch (NoInternetException)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _dialogService.ShowNoInternetExceptionAlertView();
                });
            }
            catch (Exception)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _dialogService.ShowFailedDisplayAlertView(false);
                });
            }
            finally
            {
                IsBusy = false;
            }

            return EmployeeStatus.Unknown;
        }

        /// <summary>
        /// Only an explicit false counts as disabled or clocked out. With the clock-in rule on, a
        /// clocked-out worker gets ClockInRequired. With the rule off, the same worker goes to the
        /// site list. A clocked-in worker gets TemplateList either way.
        /// </summary>
        EmployeeStatus GetEmployeeStatus(EmployeeClockIn shiftStatus)
        {
            if (CachedData.Instance.CompanyConfig.EnableIncidentReport == false)
                return EmployeeStatus.Ineligible;

            if (CachedData.Instance.CompanyConfig.IncidentReportRequiredClockInEnabled == true)
            {
                if (shiftStatus.IsClockedIn == false)
                    return EmployeeStatus.ClockInRequired;
                else
                    return EmployeeStatus.TemplateList;
            }

            if (shiftStatus.IsClockedIn == false)
                return EmployeeStatus.SiteList;
            else
                return EmployeeStatus.TemplateList;
        }
        /// <summary>
        /// Failures are shown as alerts and a blank EmployeeClockIn is returned, so AddReport
        /// always has a record to classify.
        /// </summary>
        public async Task<EmployeeClockIn> GetEmployeeShiftStatus()
        {
            var employeeClockInStatus = new EmployeeClockIn();

            try
            {
                employeeClockInStatus = await _employeeService.IsEmployeeClockedIn();
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }

            return employeeClockInStatus;
        }


        /// <summary>
        /// A new Command is built on each read. Its parameter is the search text, and a non-string
        /// parameter becomes a null search.
        /// </summary>
        public ICommand OnSearchBarButtonPressed
        {
            get => new Command(async (obj) =>
            {
                await ReloadComplianceList(obj as string);
            });
        }

        /// <summary>
        /// Wraps a reload that keeps the current SearchString in the IsRefreshing flag.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new Command(async () =>
                {
                    this.IsRefreshing = true;
                    await ReloadComplianceList(this.SearchString);
                    this.IsRefreshing = false;
                });
            }
        }
    }
}
