/*
 * Loads the current employee's company renewal records page by page into an infinite-scroll
 * collection that the view binds to. The constructor queues a first load on the main thread.
 * GetEmployeeRenewalsAsync builds a new collection whose load-more callback asks the company
 * service for the page after the last loaded item. RefreshCommand goes through Reload to start
 * again from an empty list with the current search text. _hasNextPage is shared: the callback sets
 * it and the can-load-more check reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Services;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.Renewal;
using GalbeRio.Helpers;
using static GalbeRio.Common.Constants;

namespace GalbeRio.ViewModels
{
    public class EmployeeRenewalsViewModel : BaseViewModel
    {
        private readonly IDialogService _dialogService;

        readonly ICompanyService _companyService;
        /// <summary>
        /// Set only after a fetch succeeds, and read by the collection's can-load-more check. When
        /// a fetch fails it keeps its previous value.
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

        private string _searchString;

        public string SearchString
        {
            get => _searchString;
            set
            {
                _searchString = value;
                OnPropertyChanged(nameof(SearchString));
            }
        }



        private InfiniteScrollCollection<EmployeeRenewalDetail> employeeRenewals =
             new InfiniteScrollCollection<EmployeeRenewalDetail>();

        public InfiniteScrollCollection<EmployeeRenewalDetail> EmployeeRenewals
        {
            get => employeeRenewals;
            set
            {
                employeeRenewals = value;
                OnPropertyChanged(nameof(EmployeeRenewals));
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

        /// <summary>
        /// The first load is queued on the main thread, so it runs after the constructor returns,
        /// with IsBusy set to true around it.
        /// </summary>
        public EmployeeRenewalsViewModel(IDialogService dialogService)
        {
            _companyService = DependencyService.Get<ICompanyService>();
            _dialogService = dialogService;
            Device.BeginInvokeOnMainThread(async () =>
            {
                IsBusy = true;
                await GetEmployeeRenewalsAsync();
                IsBusy = false;
            });
        }

        public async Task GetEmployeeRenewalsAsync()
        {

            EmployeeRenewals = new InfiniteScrollCollection<EmployeeRenewalDetail>
            {
                OnLoadMore = async () =>
                {
                    try
                    {

                        IsLoadMore = true;
                        //load the next page
                        var employeeRenewal = new List<EmployeeRenewalDetail>();

                        try
                        {
                            // The last loaded item is the paging cursor: its first name and id are
                            // passed to the service. When the collection is empty, an empty name
                            // and id 0 are passed instead.
                            var lastEmployeeRenewal = EmployeeRenewals.LastOrDefault();
                            employeeRenewal = await _companyService.GetEmployeeRenewals(
                               CachedData.Instance.CurrentEmployee.CompanyID,
                               lastEmployeeRenewal == null ? string.Empty : lastEmployeeRenewal.Employee.FirstName,
                               lastEmployeeRenewal?.EmployeeRenewalId ?? 0, SearchString);

                            // A full page means more may follow. For example, with a page size of
                            // 20, a page of 20 items keeps paging on, while a page of 19 stops it.
                            _hasNextPage = employeeRenewal.Count == Constants.PAGINATION_PAGE_SIZE;
                        }
                        catch (GalbeRio.Client.BaseHttpClient.APIVersion2.ApiValidationException ex)
                        {
                            var validationError = ex.GetValidationResult();
                            await _dialogService.ShowFailedDisplayAlertView(validationError.Message, validationError.Code, false);
                        }
                        catch (GalbeRio.Common.Models.CommonRequest.NoInternetException) { await _dialogService.ShowNoInternetExceptionAlertView(); }
                        catch (Exception ex)
                        {

                            // Unexpected errors are reported to App Center Crashes, tagged with
                            // this method's name, before the generic failure alert is shown.
                            var errorAttributes = new Dictionary<string, string> { { ANALYTICS_METHOD_KEY, $"EmployeeRenewalsViewModel.GetEmployeeRenewalsAsync" } };
                            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, errorAttributes);
                            await _dialogService.ShowDisplayAlertView(ALERTVIEW_FAILED_TITLE, ALERTVIEW_FAILED_MESSAGE, ALERTVIEW_OK, false);
                        }


                        // After any caught failure an alert has been shown, and the still-empty
                        // list is returned.
                        return employeeRenewal;
                    }
                    finally
                    {
                        // Runs even if a dialog call throws, so the load-more indicator is always
                        // reset.
                        IsLoadMore = false;
                    }
                },
                OnCanLoadMore = () => _hasNextPage
            };

            // Fetches the first page at once; the new collection is empty, so the cursor is an
            // empty name and id 0.
            await EmployeeRenewals.LoadMoreAsync();

        }

        /// <summary>
        /// RefreshCommand passes the current SearchString, so the same search runs again from the
        /// start. IsRefreshing stays true until the first page of the new list has been fetched.
        /// </summary>
        async Task Reload(string searchString)
        {
            IsRefreshing = true;

            SearchString = searchString;

            EmployeeRenewals.Clear();
            EmployeeRenewals = null;

            await GetEmployeeRenewalsAsync();


            IsRefreshing = false;
        }
        public ICommand RefreshCommand
        {
            get
            {
                // Each read of the property creates a new command object.
                return new Command(async () =>
                {
                    await Reload(SearchString);
                });
            }
        }

    }
}
