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
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Helpers;
using GalbeRio.Views.Common.ComplianceForm.ViewModel;

namespace GalbeRio.Views.Common.DailyOccurenceLog.ViewModel
{
    /// <summary>
    /// Manager list of the occurrence logs of the sites they manage, narrowed by the filter panel.
    /// Without a chosen date range it shows the last few days.
    /// </summary>
    public class ManagerDigitalOccurenceLogViewModel : BaseDigitalOccurrenceViewModel
    {
        #region Fields
        private bool _hasNextPage;
        public IncidentReportFilter ReportFilter;
        #endregion

        #region Constructor
        public ManagerDigitalOccurenceLogViewModel(IDigitalOccurenceService occurenceService, IDialogService dialogService, IIncidentReportFormService incidentReportFormService, IEmployeeService employeeService) : base(occurenceService, dialogService, incidentReportFormService, employeeService)
        {
            var today = DateTime.Today;
            var defaultStartDate = today.AddDays(Constants.DigitalOccurrenceLog.DEFAULT_REPORT_OCCURENCE_DAY_START);
            ReportFilter = new IncidentReportFilter
            {
                StartDate = defaultStartDate,
                EndDate = today,
                DefaultStartDate = defaultStartDate,
                DefaultEndDate = today
            };

            CheckFailedReportBanner(false);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Starts the list again from its first page with the given filter; a filter without dates
        /// falls back to its default range.
        /// </summary>
        public void Reload(IncidentReportFilter reportFilter)
        {
            ReportFilter = reportFilter ?? ReportFilter;
            DigitalOccurenceLogs.Clear();
            LoadManagedReports();
        }

        void LoadManagedReports()
        {
            var startDate = (ReportFilter.StartDate ?? ReportFilter.DefaultStartDate ?? DateTime.Today).Date;
            var endDay = ReportFilter.EndDate ?? ReportFilter.DefaultEndDate ?? DateTime.Today;
            // The end day is stretched to its last moment so that day's logs are included.
            var endDate = endDay.Date.AddDays(1).AddTicks(-1);

            // The list is bound to the view, so it is replaced and loaded on the main thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    IsBusy = true;
                    DigitalOccurenceLogs = new InfiniteScrollCollection<ManagerDigitalOccurenceItemViewModel>
                    {
                        OnLoadMore = async () =>
                        {
                            // The last loaded log's creation date and id are the paging cursor;
                            // both are null on the first page.
                            var lastItem = DigitalOccurenceLogs.LastOrDefault();
                            var result = await _digitalOccurenceService.GetDigitalOccurenceLogs(UserDefaultsManager.CurrentUserEmployeeId,
                                                                                                 UserDefaultsManager.CurrentUserCompanyId,
                                                                                                 lastItem?.DigitalOccurenceLog?.DateCreated,
                                                                                                 lastItem?.DigitalOccurenceLog?.Id,
                                                                                                 startDate,
                                                                                                 endDate,
                                                                                                 ReportFilter.Site?.PositionID,
                                                                                                 ReportFilter.Customer?.LocationId,
                                                                                                 ReportFilter.Employee?.EmployeeID);
                            // A full page is 20 logs; fewer ends paging.
                            _hasNextPage = result.Count == Constants.PAGINATION_PAGE_SIZE;
                            return result.Select(i => new ManagerDigitalOccurenceItemViewModel(i, _digitalOccurenceService, _dialogService)).ToList();
                        },
                        OnCanLoadMore = () => _hasNextPage
                    };

                    await DigitalOccurenceLogs.LoadMoreAsync();
                }
                catch (ApiValidationException apiException)
                {
                    var validationResult = apiException.GetValidationResult();
                    await _dialogService.ShowFailedDisplayAlertView(validationResult.Message, validationResult.Code, false);
                }
                catch (NoInternetException)
                {
                    await _dialogService.ShowNoInternetExceptionAlertView();
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, $"{nameof(ManagerDigitalOccurenceLogViewModel)}.{nameof(LoadManagedReports)}" } });
                    await _dialogService.ShowFailedDisplayAlertView(false);
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// A stored log that failed to upload is resent first; otherwise a clocked-in manager
        /// writes for the site they are clocked in at, and one who is not picks a site.
        /// </summary>
        public async Task<EmployeeStatus> GetAddDOLStatus()
        {
            if (await CachedData.Instance.CachedIncidentReport.OccurrenceReport() != null)
                return EmployeeStatus.Resend;

            var employeeStatus = await GetEmployeeStatus();

            return employeeStatus.IsClockedIn ? EmployeeStatus.DOLTemplate : EmployeeStatus.SiteList;
        }
        #endregion

        #region Commands
        public ICommand RefreshCommand => new Command(() =>
        {
            // Reload only starts the load on the main thread, so IsRefreshing is cleared before
            // the data arrives; IsBusy follows the load itself.
            IsRefreshing = true;
            Reload(ReportFilter);
            IsRefreshing = false;
        });

        /// <summary>
        /// Tapping a log's status box flips whether the customer sees it.
        /// </summary>
        public ICommand TappingCommand => new Command(async (item) =>
        {
            var itemViewModel = item as ManagerDigitalOccurenceItemViewModel;
            if (itemViewModel == null)
                return;

            await itemViewModel.UpdateShowToCustomerStatus();
        });
        #endregion
    }
}
