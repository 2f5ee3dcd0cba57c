/*
 * Shows a manager's site incident reports. It pages them in from the server through an
 * infinite-scroll collection, merges locally cached reports into each page, and keeps the list in
 * step with background upload messages. Reload stores a filter and calls LoadManagedReports. That
 * method replaces the collection with one whose OnLoadMore fetches the next page, using the last
 * shown item's creation date and ID as the cursor. CheckReport and AddReport choose which page to
 * open and hand it to the owner through the navigation handlers.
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
using static GalbeRio.Common.Constants;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.CustomControls.Control;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.ComplianceForm.ViewModel
{
    public class ManagerIncidentReportSiteViewModel : BaseViewModel
    {
        /// <summary>
        /// Set by the owner after construction; AddReport raises this and NavigateToSiteList with a
        /// null sender and the page to show.
        /// </summary>
        public EventHandler<BaseContentPage> NavigateToReportTemplate;
        public EventHandler<BaseContentPage> NavigateToSiteList;
        /// <summary>
        /// Private, so only CheckReport raises it; the constructor chains it to the handler passed
        /// in and forwards only the page, with a null sender.
        /// </summary>
        private EventHandler<BaseContentPage> NavigateToAddOrUpdateReport;

        #region Private Data
        private readonly IIncidentReportFormService _incidentReportFormService;
        private readonly IDialogService _dialogService;
        private readonly IEmployeeService _employeeService;
        /// <summary>
        /// Last filter given to Reload; RefreshCommand reuses it, so a refresh keeps the current
        /// filter.
        /// </summary>
        public IncidentReportFilter ReportFilter;
        /// <summary>
        /// Replaced by a new instance on every LoadManagedReports call; the setter raises a change
        /// so the bound list follows the new instance.
        /// </summary>
        private InfiniteScrollCollection<ManagerIncidentReportItemViewModel> _incidentReports = new InfiniteScrollCollection<ManagerIncidentReportItemViewModel>();
        private string _searchText = string.Empty;
        /// <summary>
        /// Shared between OnLoadMore, which sets it after each page, and OnCanLoadMore, which reads
        /// it; it stays false until the first page arrives.
        /// </summary>
        private bool _hasNextPage = false;

        /// <summary>
        /// Passed unchanged to AddPendingReport each time a progress message arrives.
        /// </summary>
        public bool isCheckingExistingReports;

        #endregion
        private bool _isRefreshing;
        /// <summary>
        /// RefreshCommand sets this back to false as soon as Reload returns, which is before the
        /// queued load has run; IsBusy is what spans the first page request.
        /// </summary>
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        public InfiniteScrollCollection<ManagerIncidentReportItemViewModel> IncidentReports
        {
            get => _incidentReports;
            set
            {
                _incidentReports = value;
                OnPropertyChanged(nameof(IncidentReports));
            }
        }

        /// <summary>
        /// Read only when Reload runs, so changing the text does not reload by itself.
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                OnPropertyChanged(nameof(SearchText));
            }
        }

        public ManagerIncidentReportSiteViewModel(EventHandler<BaseContentPage> navigateToAddOrUpdateReport, 
            IIncidentReportFormService incidentReportFormService, IDialogService dialogService, IEmployeeService employeeService)
        {
            // All three services are used after construction: report queries, alerts, and the
            // clock-in check in AddReport.
            _incidentReportFormService = incidentReportFormService;
            _dialogService = dialogService;
            _employeeService = employeeService;

            //Caller
            NavigateToAddOrUpdateReport += (o, e) => { navigateToAddOrUpdateReport?.Invoke(null, e); };

        }
        /// <summary>
        /// Removes all three subscriptions made by SubscribeCachingCallback, so upload messages
        /// stop changing this list; pair each subscribe with one unsubscribe.
        /// </summary>
        public void UnsubscribeCachingCallback()
        {
            MessagingCenter.Unsubscribe<object, int>(this, MessagingCenterKey.IncidentReportProgress.ToString());
            MessagingCenter.Unsubscribe<object, int>(this, MessagingCenterKey.IncidentReportFailedUI.ToString());
            MessagingCenter.Unsubscribe<object, Compliance>(this, MessagingCenterKey.IncidentReportSuccessUI.ToString());
        }
        public void SubscribeCachingCallback()
        {
            // A failed upload arrives as a notification ID; the utility marks the matching pending
            // entry in the current IncidentReports as failed.
            MessagingCenter.Subscribe<object, int>(this, MessagingCenterKey.IncidentReportFailedUI.ToString(), async (sender, notificationId) =>
            {
                await IncidentReportCachingUtility.UpdatePendingToFailedReport(IncidentReports, notificationId);
            });
            // A successful upload arrives as the saved Compliance, and the pending entry is
            // replaced as a Site report.
            MessagingCenter.Subscribe<object, Compliance>(this, MessagingCenterKey.IncidentReportSuccessUI.ToString(), async (sender, compliance) =>
            {
                await IncidentReportCachingUtility.UpdatePendingToSuccessReport(IncidentReports, compliance, ReportType.Site);
            });

            // Upload progress adds a pending entry for the notification ID to the shown list.
            MessagingCenter.Subscribe<object, int>(this, MessagingCenterKey.IncidentReportProgress.ToString(), async (sender, notificationId) =>
            {
                await IncidentReportCachingUtility.AddPendingReport(IncidentReports, notificationId, false, this.isCheckingExistingReports, ReportType.Site);
            });
        }
        /// <summary>
        /// A null filter loads everything: approved reports hidden, no creator, customer, dates or
        /// template, and a site ID of 0 rather than null. Clear empties the old list at once,
        /// before the queued load swaps in a new collection.
        /// </summary>
        public void Reload(IncidentReportFilter securityLicenseFilter, ReportType reportType)
        {
            ReportFilter = securityLicenseFilter;
            IncidentReports.Clear();
            LoadManagedReports(null,
                               ReportFilter?.ShowApproved ?? false,
                               ReportFilter?.Employee?.EmployeeID,
                               ReportFilter?.Site?.PositionID ?? 0,
                               ReportFilter?.Customer?.LocationId,
                               ReportFilter?.StartDate,
                               ReportFilter?.EndDate,
                               ReportFilter?.Template?.ComplianceFormTemplateID,
                               SearchText,
                               reportType);
        }

        /// <summary>
        /// The work is queued on the main thread, so this returns before any data loads. Each page
        /// is requested after the last item already shown, so the first request has a null date and
        /// ID cursor.
        /// </summary>
        public void LoadManagedReports(int? patrolSiteId,
                                       bool showApproved,
                                       int? creatorEmployeeId,
                                       int? siteId,
                                       int? customerId, 
                                       DateTime? startDate,
                                       DateTime? endDate,
                                       int? complianceFormTemplateId,
                                       string searchText,
                                       ReportType reportType)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    IsBusy = true;

                    // Captured by OnLoadMore and overwritten with each page's merged result.
                    var items = new List<ComplianceSubmitted>();

                    IncidentReports = new InfiniteScrollCollection<ManagerIncidentReportItemViewModel>
                    {
                        OnLoadMore = async () =>
                        {
                            // Null on the first page, which makes both cursor arguments null.
                            var lastItem = IncidentReports.LastOrDefault();
                            var taskGetAllReports = _incidentReportFormService.GetAdminManagerCompanyReports(
                                UserDefaultsManager.CurrentUserEmployeeId,
                                UserDefaultsManager.CurrentUserCompanyId,
                                showApproved,
                                lastItem?.IncidentReport.DateCreated,
                                lastItem?.IncidentReport.ComplianceID,
                                startDate,
                                endDate,
                                siteId,
                                patrolSiteId,
                                customerId,
                                complianceFormTemplateId,
                                creatorEmployeeId,
                                searchText);
                            var serverReports = await taskGetAllReports;
                            // Counted before the merge, which removes server reports that have a
                            // cached copy from this same list.
                            var serverReportCount = serverReports.Count;
                            // IncidentReports.Count == 0 holds only for the first page, telling
                            // the utility which call is the initial load.
                            items = await IncidentReportCachingUtility.LoadFailedReports(serverReports, IncidentReports.Count == 0, reportType);
                            // A full server page is 20 items, so exactly 20 means another page may exist;
                            // a short or empty page stops OnCanLoadMore from asking again.
                            _hasNextPage = serverReportCount == Constants.PAGINATION_PAGE_SIZE;
                            // Each merged report is wrapped in an item view model that shares the
                            // form service; the collection appends these to the list.
                            return items.Select(i => new ManagerIncidentReportItemViewModel(i, _incidentReportFormService)).ToList();
                        },
                        OnCanLoadMore = () => { return _hasNextPage; }
                    };

                    // Loads only the first page; the collection asks for later pages itself while
                    // OnCanLoadMore returns true.
                    await IncidentReports.LoadMoreAsync();
                }
                catch (ApiValidationException e)
                {
                    // Server validation failures show the server's own message and code.
                    var validationResult = e.GetValidationResult();
                    await _dialogService.ShowFailedDisplayAlertView(validationResult.Message, validationResult.Code, false);
                }
                catch (NoInternetException)
                {
                    await _dialogService.ShowNoInternetExceptionAlertView();
                }
                catch (Exception e)
                {
                    // Any other error is sent to App Center with this method's name under the
                    // analytics key, then a generic failure alert is shown.
                    var properties = new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, $"{nameof(ManagerIncidentReportSiteViewModel)}.{nameof(LoadManagedReports)}" }, };
                    Crashes.TrackError(e, properties);
                    await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_FAILED_MESSAGE, Constants.ALERTVIEW_OK, false);
                }
                finally
                {
                    // The try block and IsBusy cover the first page only; later pages run whenever
                    // the collection calls OnLoadMore.
                    IsBusy = false;
                }
            });
        }
        /// <summary>
        /// Checks run in order: pending uploads are blocked, then server reports that already have
        /// a cached copy, then local-only reports open the add page and the rest open the update
        /// page. CheckExistingReport is awaited for every report that is not pending, including
        /// local-only ones.
        /// </summary>
        public void CheckReport(ManagerIncidentReportItemViewModel incidentReportItemViewModel, bool isEditable, ReportType _reportType)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (incidentReportItemViewModel.IncidentReport.UploadStatus == IncidentReporUploadStatus.Pending)
                {
                    await this._dialogService.ShowFailedDisplayAlertView(ALERTVIEW_PENDING_UPLOAD, false);
                    return;
                }
                var hasExistingReport = await CachedData.Instance.CachedIncidentReport.CheckExistingReport(incidentReportItemViewModel.IncidentReport.ComplianceID);
                // A server report (ComplianceID set, NotificationID 0) with a cached copy is
                // refused, so the same report is not edited twice.
                if ((incidentReportItemViewModel.IncidentReport.ComplianceID != 0 &&
                     incidentReportItemViewModel.IncidentReport.NotificationID == 0) && hasExistingReport)
                {
                    await this._dialogService.ShowFailedDisplayAlertView(ALERTVIEW_EXISTING_REPORT, false);
                    return;
                }
                // A report with a notification ID but no compliance ID exists only locally, so it
                // reopens in the add form and is popped modally.
                if (incidentReportItemViewModel.IncidentReport.NotificationID != 0 && incidentReportItemViewModel.IncidentReport.ComplianceID == 0)
                {
                    AddCompliancePage addIncidentReportpage = new AddCompliancePage(incidentReportItemViewModel.IncidentReport, NavigationPopType.PopModal);
                    NavigateToAddOrUpdateReport?.Invoke(null, addIncidentReportpage);
                }
                else
                {
                    // True when either ID is 0; for example ComplianceID 57 with NotificationID 0
                    // gives true, while both IDs non-zero gives false.
                    var isCachedComplianceFormData =
                        incidentReportItemViewModel.IncidentReport.NotificationID == 0 ||
                        incidentReportItemViewModel.IncidentReport.ComplianceID == 0;
                    UpdateCompliancePage updateCompliancePage = new UpdateCompliancePage(incidentReportItemViewModel, isEditable, _reportType, isCachedComplianceFormData);
                    NavigateToAddOrUpdateReport?.Invoke(null, updateCompliancePage);
                }
            });
        }

        /// <summary>
        /// IsBusy is set before the clock-in request and cleared after the chosen branch finishes.
        /// </summary>
        public async Task AddReport()
        {
            IsBusy = true;
            var shiftStatus = await GetEmployeeShiftStatus();
            var status = GetEmployeeStatus(shiftStatus);
            switch (status)
            {
                case EmployeeStatus.Ineligible:
                    await _dialogService.ShowFailedDisplayAlertView(ALERTVIEW_COMPLIANCE_EMPLOYEE_STATUS_INELIGIBLE_MESSAGE, false);
                    break;
                case EmployeeStatus.TemplateList:
                    // Reached only when the employee is clocked in, so the template list is built
                    // for the shift's position and customer.
                    ComplianceTemplateListPage complianceTemplateListPage = new ComplianceTemplateListPage(new GalbeRio.Common.Models.PositionModel
                    {
                        Id = shiftStatus.PositionID.Value, 
                        Name = shiftStatus.PositionName, 
                        CustomerID = shiftStatus.LocationID, 
                        CustomerName = shiftStatus.LocationName
                    }, false, true);
                    NavigateToReportTemplate?.Invoke(null, complianceTemplateListPage);
                    break;
                case EmployeeStatus.SiteList:
                    // Reached when not clocked in, so the user first picks a site.
                    ComplianceSitePage complianceSitePage = new ComplianceSitePage(hasBackButton: true, false);
                    NavigateToSiteList?.Invoke(null, complianceSitePage);
                    break;
                case EmployeeStatus.ClockInRequired:
                    await _dialogService.ShowFailedDisplayAlertView(ALERTVIEW_COMPLIANCE_EMPLOYEE_STATUS_CLOCKED_OUT_MESSAGE, false);
                    break;
                case EmployeeStatus.Unknown:
                    await _dialogService.ShowFailedDisplayAlertView(ALERTVIEW_FAILED_MESSAGE, false);
                    break;
            }
            IsBusy = false;

        }

        /// <summary>
        /// On a network or other failure this shows an alert and returns a freshly constructed
        /// EmployeeClockIn, so AddReport carries on using its default values.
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
                //Get shift is NA during no internet
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            return employeeClockInStatus;
        }

        /// <summary>
        /// The company setting is checked before clock-in, so a company without incident reports
        /// gets Ineligible whatever the shift state.
        /// </summary>
        private EmployeeStatus GetEmployeeStatus(EmployeeClockIn shiftStatus)
        {
            if (!CachedData.Instance.CompanyConfig.EnableIncidentReport)
                return EmployeeStatus.Ineligible;

            //Check if needed clock in
            if (!shiftStatus.IsClockedIn)
                return EmployeeStatus.SiteList;

            return EmployeeStatus.TemplateList;   
        }

        #region COMMANDS

        /// <summary>
        /// A new Command is built on each get; it reloads with the stored filter, always as Site
        /// reports.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new Command(() =>
                {
                    IsRefreshing = true;
                    Reload(ReportFilter, ReportType.Site);
                    IsRefreshing = false;
                });
            }
        }

        public ICommand UpdateApproveStatusCommand
        {
            get
            {
                return new Command(async (item) =>
                {
                    // The command parameter is expected to be the tapped item view model, which
                    // carries out the approval update itself.
                    var incidentReport = item as ManagerIncidentReportItemViewModel;
                    await incidentReport.UpdateApproveStatus();
                });
            }
        }

        public ICommand UpdateShowToCustomerCommand
        {
            get
            {
                return new Command(async (item) =>
                {
                    // Same pattern as the approve command, but it changes whether the report is
                    // shown to the customer.
                    var incidentReport = item as ManagerIncidentReportItemViewModel;
                    await incidentReport.UpdateShowToCustomerStatus();
                });
            }
        }
        #endregion
    }
}
