/*
 * Keeps the licence list in an InfiniteScrollCollection whose load callback asks ICompanyService
 * for the page after the last loaded item. GetSecurityLicensesAsync replaces the whole collection
 * and loads its first page, so the first load, every reload and every refresh start from the top.
 * StatusFilter is sent with each page request and changes only through Reload, which
 * RefreshCommand calls with the current filter. The constructor queues the first load under
 * IsBusy, reloads use IsRefreshing instead, and each page fetch toggles IsLoadMore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;
using static GalbeRio.Common.Constants;

namespace GalbeRio.Views.Manager.SecurityLicense
{
    /// <summary>
    /// The company's staff security licences for a manager, narrowed by the statuses chosen in
    /// SecurityLicenseStatusFilterContentView. Paging follows EmployeeRenewalsViewModel.
    /// </summary>
    public class SecurityLicenseListViewModel : BaseViewModel
    {
        private readonly IDialogService _dialogService;

        readonly ICompanyService _companyService;
        /// <summary>
        /// Set after each successful page fetch and read by OnCanLoadMore, while a failed fetch
        /// leaves its earlier value in place.
        /// </summary>
        private bool _hasNextPage = false;

        private bool _isRefreshing;

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        /// <summary>
        /// The filter's selection ids, which are StatusFilterEnum values; all statuses at first.
        /// </summary>
        public List<int> StatusFilter { get; private set; } = new List<int> { (int)StatusFilterEnum.AllStatus };

        private InfiniteScrollCollection<EmployeeSecurityLicense> _securityLicenses =
             new InfiniteScrollCollection<EmployeeSecurityLicense>();

        public InfiniteScrollCollection<EmployeeSecurityLicense> SecurityLicenses
        {
            get => _securityLicenses;
            set
            {
                _securityLicenses = value;
                OnPropertyChanged(nameof(SecurityLicenses));
            }
        }

        private bool _isLoadMore;
        public bool IsLoadMore
        {
            get => _isLoadMore;
            set
            {
                _isLoadMore = value;
                OnPropertyChanged(nameof(IsLoadMore));
            }
        }

        public SecurityLicenseListViewModel(IDialogService dialogService)
        {
            _companyService = DependencyService.Get<ICompanyService>();
            _dialogService = dialogService;
            // The first load is queued on the main thread, so construction returns before any data
            // arrives.
            Device.BeginInvokeOnMainThread(async () =>
            {
                IsBusy = true;
                await GetSecurityLicensesAsync();
                IsBusy = false;
            });
        }

        public async Task GetSecurityLicensesAsync()
        {
            // Because the collection is new, LastOrDefault finds nothing on its first load, so the
            // first request carries null ids and an empty first name.
            SecurityLicenses = new InfiniteScrollCollection<EmployeeSecurityLicense>
            {
                OnLoadMore = async () =>
                {
                    try
                    {
                        IsLoadMore = true;
                        var securityLicenses = new List<EmployeeSecurityLicense>();

                        try
                        {
                            // The next page is asked for after the last loaded licence's
                            // employee first name, employee id and licence id.
                            var lastSecurityLicense = SecurityLicenses.LastOrDefault();
                            // The first argument is an empty string, the company comes from the
                            // cached current employee, and a null reply counts as an empty page. A
                            // reply one item short of PAGINATION_PAGE_SIZE then sets _hasNextPage
                            // to false and ends scrolling.
                            securityLicenses = await _companyService.GetSecurityLicenses(
                                string.Empty,
                                CachedData.Instance.CurrentEmployee.CompanyID,
                                lastSecurityLicense?.Employee?.EmployeeID,
                                lastSecurityLicense?.SecurityLicenseId,
                                lastSecurityLicense?.Employee?.FirstName ?? string.Empty,
                                StatusFilter) ?? new List<EmployeeSecurityLicense>();

                            // The service asks for 20 a page; only a full page allows another.
                            _hasNextPage = securityLicenses.Count == GalbeRio.Common.Constants.PAGINATION_PAGE_SIZE;
                        }
                        catch (GalbeRio.Client.BaseHttpClient.APIVersion2.ApiValidationException ex)
                        {
                            // Validation failures show the server's own message and code rather
                            // than the generic text.
                            var validationError = ex.GetValidationResult();
                            await _dialogService.ShowFailedDisplayAlertView(validationError.Message, validationError.Code, false);
                        }
                        catch (GalbeRio.Common.Models.CommonRequest.NoInternetException) { await _dialogService.ShowNoInternetExceptionAlertView(); }
                        catch (Exception ex)
                        {
                            var errorAttributes = new Dictionary<string, string> { { ANALYTICS_METHOD_KEY, $"SecurityLicenseListViewModel.GetSecurityLicensesAsync" } };
                            // Unexpected errors are reported to App Center Crashes, tagged with
                            // this method's name, before the generic alert is shown.
                            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, errorAttributes);
                            await _dialogService.ShowDisplayAlertView(ALERTVIEW_FAILED_TITLE, ALERTVIEW_FAILED_MESSAGE, ALERTVIEW_OK, false);
                        }

                        // After a caught error this is still the empty list, so nothing is
                        // appended and the user sees only the alert.
                        return securityLicenses;
                    }
                    finally
                    {
                        // Placed in finally so the load-more indicator clears even when a dialog
                        // call throws.
                        IsLoadMore = false;
                    }
                },
                OnCanLoadMore = () => _hasNextPage
            };

            // Loads the first page into the new collection, and later pages come through
            // OnLoadMore whenever OnCanLoadMore allows.
            await SecurityLicenses.LoadMoreAsync();
        }

        /// <summary>
        /// Lists again from the first page with the statuses the filter applied.
        /// </summary>
        public async Task Reload(List<int> statusFilter)
        {
            IsRefreshing = true;
            // The filter is stored before loading, because the page request reads StatusFilter
            // rather than the argument.
            StatusFilter = statusFilter;
            await GetSecurityLicensesAsync();
            IsRefreshing = false;
        }

        public ICommand RefreshCommand
        {
            get
            {
                // A new command is built on each read, and it reloads with the filter already in
                // place, so refreshing keeps the chosen statuses.
                return new Command(async () =>
                {
                    await Reload(StatusFilter);
                });
            }
        }
    }
}
