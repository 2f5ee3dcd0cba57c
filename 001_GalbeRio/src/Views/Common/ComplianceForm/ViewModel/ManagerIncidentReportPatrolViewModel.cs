/*
 * Lists a manager's incident reports for patrol sites. It pages them from the server, merges in
 * reports cached on the device, and sends a tapped report to an add or update page. Reload stores
 * the filter and calls LoadManagedReports, which builds a fresh infinite-scroll collection. That
 * collection's load-more callback fetches the page after the last row, merges cached reports and
 * sets _hasNextPage. While subscribed, MessagingCenter callbacks edit the same IncidentReports
 * collection as background uploads progress, fail or succeed.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using GalbeRio.Client;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using static GalbeRio.Common.Constants;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.CustomControls.Control;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.ComplianceForm.ViewModel
{
    public class ManagerIncidentReportPatrolViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds a wrapper around the page's navigation callback. The constructor adds a lambda
        /// that passes the new page on with a null sender.
        /// </summary>
        EventHandler<BaseContentPage> NavigateToAddOrUpdateReport;
        IIncidentReportFormService _incidentReportFormService;
        IDialogService _dialogService;

        /// <summary>
        /// Last filter passed to Reload. RefreshCommand reuses it, so a refresh repeats the
        /// previous query.
        /// </summary>
        public IncidentReportFilter ReportFilter;
        /// <summary>
        /// Set by each load-more call and read by OnCanLoadMore. It starts false, but the first
        /// page is loaded explicitly rather than through OnCanLoadMore.
        /// </summary>
        private bool _hasNextPage;
        /// <summary>
        /// Passed to the caching utility when an upload-progress message adds a pending row.
        /// </summary>
        public bool isCheckingExistingReports;

        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        private InfiniteScrollCollection<ManagerIncidentReportItemViewModel> _incidentReports = new InfiniteScrollCollection<ManagerIncidentReportItemViewModel>();
        public InfiniteScrollCollection<ManagerIncidentReportItemViewModel> IncidentReports
        {
            get
            {
                return _incidentReports;
            }
            set
            {
                _incidentReports = value;
                OnPropertyChanged(nameof(IncidentReports));
            }
        }


        private string _searchText = string.Empty;
        public string SearchText
        {
            get
            {
                return _searchText;
            }
            set
            {
                _searchText = value;
                OnPropertyChanged(nameof(SearchText));
            }
        }


        public ManagerIncidentReportPatrolViewModel(EventHandler<BaseContentPage> navigateToAddOrUpdateReport, IIncidentReportFormService incidentReportFormService, IDialogService dialogService)
        {
            NavigateToAddOrUpdateReport += (sender, e) => navigateToAddOrUpdateReport?.Invoke(null, e);
            _incidentReportFormService = incidentReportFormService;
            _dialogService = dialogService;
        }

        /// <summary>
        /// Removes the three handlers added by SubscribeCachingCallback. MessagingCenter matches on
        /// sender and argument types as well as the message name, so these type arguments must stay
        /// the same as in Subscribe.
        /// </summary>
        public void UnsubscribeCachingCallback()
        {
            MessagingCenter.Unsubscribe<object, int>(this, nameof(MessagingCenterKey.IncidentReportProgress));
            MessagingCenter.Unsubscribe<object, int>(this, nameof(MessagingCenterKey.IncidentReportFailedUI));
            MessagingCenter.Unsubscribe<object, Compliance>(this, nameof(MessagingCenterKey.IncidentReportSuccessUI));
        }

        public void SubscribeCachingCallback()
        {
            // Each handler edits whatever collection IncidentReports holds when the message
            // arrives. A reload in between means the edit goes to the new collection.
            MessagingCenter.Subscribe<object, int>(this, nameof(MessagingCenterKey.IncidentReportFailedUI), async (sender, notificationId) =>
            {
                await IncidentReportCachingUtility.UpdatePendingToFailedReport(IncidentReports, notificationId); ;
            });

            // Hands the returned Compliance to the caching utility along with the list, so it can
            // turn the pending row into a server report.
            MessagingCenter.Subscribe<object, Compliance>(this, nameof(MessagingCenterKey.IncidentReportSuccessUI), async (sender, compliance) =>
            {
                await IncidentReportCachingUtility.UpdatePendingToSuccessReport(IncidentReports, compliance, ReportType.PatrolSite);
            });

            // The false argument and PatrolSite type are fixed for this screen;
            // isCheckingExistingReports is read at the time the message arrives.
            MessagingCenter.Subscribe<object, int>(this, nameof(MessagingCenterKey.IncidentReportProgress), async (sender, notificationId) =>
            {
                await IncidentReportCachingUtility.AddPendingReport(IncidentReports, notificationId, false, isCheckingExistingReports, ReportType.PatrolSite);
            });
        }

        public void Reload(IncidentReportFilter securityLicenseFilter, ReportType reportType)
        {
            ReportFilter = securityLicenseFilter;
            // Empties the collection bound now, so the view clears at once. The new collection is
            // only assigned later, when the main-thread callback runs.
            IncidentReports.Clear();
            // A missing filter or sub-object turns each argument into null. ShowApproved becomes
            // false unless it is exactly true. The site id is always passed as null here.
            LoadManagedReports(ReportFilter?.PatrolSite?.Id, ReportFilter?.ShowApproved == true, ReportFilter?.Employee?.EmployeeID, null, ReportFilter?.Customer?.LocationId, ReportFilter?.StartDate, ReportFilter?.EndDate, ReportFilter?.Template?.ComplianceFormTemplateID, SearchText, reportType);
        }

        public void LoadManagedReports(int? patrolSiteId, bool showApproved, int? creatorEmployeeId, int? siteId, int? customerId, DateTime? startDate, DateTime? endDate, int? complianceFormTemplateId, string searchText, ReportType reportType)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                IsBusy = true;
                try
                {
                    List<ComplianceSubmitted> items = new List<ComplianceSubmitted>();
                    // A new collection is built for each load so that OnLoadMore captures this
                    // call's filter arguments. Assigning it through the property raises a change
                    // notification for the binding.
                    IncidentReports = new InfiniteScrollCollection<ManagerIncidentReportItemViewModel>
                    {
                        OnLoadMore = async () =>
                        {
                            // The last row's DateCreated and ComplianceID form the cursor for the
                            // next page. On the first call the list is empty, both values are
                            // null, and the server returns the newest page.
                            var lastRow = IncidentReports.LastOrDefault();
                            items = await _incidentReportFormService.GetAdminManagerCompanyReports(UserDefaultsManager.CurrentUserEmployeeId, UserDefaultsManager.CurrentUserCompanyId, showApproved, lastRow?.IncidentReport.DateCreated, lastRow?.IncidentReport.ComplianceID, startDate, endDate, siteId, patrolSiteId, customerId, complianceFormTemplateId, creatorEmployeeId, searchText);
                            // Counted before the merge, which adds cached reports and removes their
                            // server copies from this same list.
                            var serverReportCount = items.Count;
                            // The flag is true only while the collection is empty, that is, for
                            // the first page of a load.
                            items = await IncidentReportCachingUtility.LoadFailedReports(items, IncidentReports.Count == 0, reportType);
                            // A full server page is 20 rows; a shorter page means the server has no
                            // more, so OnCanLoadMore stops further calls.
                            _hasNextPage = serverReportCount == Constants.PAGINATION_PAGE_SIZE;
                            return items.Select(i => new ManagerIncidentReportItemViewModel(i, _incidentReportFormService)).ToList();
                        },
                        OnCanLoadMore = () => _hasNextPage
                    };
                    // Loads the first page directly. Later pages come from the collection's own
                    // scroll handling while _hasNextPage is true.
                    await IncidentReports.LoadMoreAsync();
                }
                catch (ApiValidationException apiException)
                {
                    // Shows the message and code from the server's validation result instead of
                    // the generic failure text.
                    var errorResponse = apiException.GetValidationResult();
                    await _dialogService.ShowFailedDisplayAlertView(errorResponse.Message, errorResponse.Code, false);
                }
                catch (NoInternetException)
                {
                    await _dialogService.ShowNoInternetExceptionAlertView();
                }
                catch (Exception e)
                {
                    // Any other exception is reported to App Center Crashes with a method label,
                    // then a generic alert is shown.
                    Dictionary<string, string> properties = new Dictionary<string, string>();
                    properties.Add(Constants.ANALYTICS_METHOD_KEY, "ManagerIncidentReportSiteViewModel.LoadManagedReports");
                    Crashes.TrackError(e, properties);
                    await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_FAILED_MESSAGE, Constants.ALERTVIEW_OK, false);
                }
                finally
                {
                    // Runs on success and on every caught failure, so the busy indicator is always
                    // cleared.
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// The checks run in order and the first match wins. Reports still uploading are blocked. A
        /// server report that already has a cached local copy is blocked. A report known only
        /// locally opens the add page. Anything else opens the update page.
        /// </summary>
        public void CheckReport (ManagerIncidentReportItemViewModel incidentReportItemViewModel, bool isEditable, ReportType _reportType)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (incidentReportItemViewModel.IncidentReport.UploadStatus == IncidentReporUploadStatus.Pending)
                {
                    await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_PENDING_UPLOAD, false);
                    return;
                }

                // Awaited for every tapped report, although its result only matters in the next
                // check.
                bool existingReport = await CachedData.Instance.CachedIncidentReport.CheckExistingReport(incidentReportItemViewModel.IncidentReport.ComplianceID);
                // ComplianceID 5 with NotificationID 0 and a cached copy is refused. The same ids
                // without a cached copy fall through to the update page.
                if (incidentReportItemViewModel.IncidentReport.ComplianceID != 0 && incidentReportItemViewModel.IncidentReport.NotificationID == 0 && existingReport)
                {
                    await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_EXISTING_REPORT, false);
                    return;
                }
                // A report with a notification id but no server id exists only on the device, so
                // it is reopened for adding, shown modally.
                if (incidentReportItemViewModel.IncidentReport.NotificationID != 0 && incidentReportItemViewModel.IncidentReport.ComplianceID == 0)
                {
                    var page = new AddCompliancePage(incidentReportItemViewModel.IncidentReport, NavigationPopType.PopModal);
                    NavigateToAddOrUpdateReport?.Invoke(null, page);
                    return;
                }

                // Because the local-only case returned above, this is true when NotificationID is
                // 0. For example, ComplianceID 5 with NotificationID 0 gives true, while
                // ComplianceID 5 with NotificationID 3 gives false.
                bool cachedMutatedReport = incidentReportItemViewModel.IncidentReport.NotificationID == 0 || incidentReportItemViewModel.IncidentReport.ComplianceID == 0;
                var updateCompliancePage = new UpdateCompliancePage(incidentReportItemViewModel, isEditable, _reportType, cachedMutatedReport);
                NavigateToAddOrUpdateReport?.Invoke(null, updateCompliancePage);
            });
        }

        /// <summary>
        /// A new Command is created on each get.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new Command(() =>
                {
                    // Reload only queues the load on the main thread and returns, so IsRefreshing
                    // is cleared before the data arrives. IsBusy tracks the fetch itself.
                    IsRefreshing = true;
                    Reload(ReportFilter, ReportType.PatrolSite);
                    IsRefreshing = false;
                });
            }
        }

        public ICommand UpdateApproveStatusCommand
        {
            get
            {
                // The binding passes the row as the parameter, and the row view model performs the
                // update itself.
                return new Command(async (item) => await (item as ManagerIncidentReportItemViewModel).UpdateApproveStatus());
            }
        }

        public ICommand UpdateShowToCustomerCommand
        {
            get
            {
                // Same pattern as the approve command, but it changes the row's show-to-customer
                // status.
                return new Command(async (item) => await (item as ManagerIncidentReportItemViewModel).UpdateShowToCustomerStatus());
            }
        }
    }
}
