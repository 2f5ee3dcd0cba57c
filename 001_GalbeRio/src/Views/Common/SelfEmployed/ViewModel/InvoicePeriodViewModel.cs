/*
 * Loads self-employed invoice periods in pages for a scrolling list. GetSelfEmployedPayCycle
 * checks that the current employee has a pay calendar. It then replaces PayPeriodCycles with a new
 * infinite-scroll collection whose load callback requests the next page, and it loads the first
 * page. The callback and the can-load check share _hasNextPage. Refresh clears the list and runs
 * the same method again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Akavache;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms.Extended;
using GalbeRio.Common;
using GalbeRio.Common.Models.SelfEmployed;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;
using GalbeRio.Client.Interfaces;
using Xamarin.Forms;
using Plugin.Permissions.Abstractions;
using GalbeRio.Client;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Views.Common.SelfEmployed;

namespace GalbeRio.Views.Common.SelfEmployed.ViewModel
{
    public class InvoicePeriodViewModel : BaseViewModel
    {
        ISelfEmployedService _selfEmployedService;

        readonly GalbeRio.Common.DependencyService.IDialogService _dialogService;

        bool _isRefreshing = false;

        /// <summary>
        /// Written by the load callback after each page and read by OnCanLoadMore. It stays false
        /// until the first page arrives.
        /// </summary>
        bool _hasNextPage;

        /// <summary>
        /// Set by the refresh command around a reload, so a bound refresh indicator can follow it.
        /// </summary>
        public bool IsRefreshing {
            get {
                return _isRefreshing;
            } set {
                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        InfiniteScrollCollection<SelfEmployedInvoicePeriod> _payPeriodCycles = new InfiniteScrollCollection<SelfEmployedInvoicePeriod>();

        public InfiniteScrollCollection<SelfEmployedInvoicePeriod> PayPeriodCycles {
            get { return _payPeriodCycles; }
            // Raising PropertyChanged here lets a bound list pick up the new collection built on
            // each load or refresh.
            set { _payPeriodCycles = value; OnPropertyChanged("PayPeriodCycles"); }
        }

        public InvoicePeriodViewModel(ISelfEmployedService selfEmployedService, GalbeRio.Common.DependencyService.IDialogService dialogService)
        {
            _dialogService = dialogService;
            _selfEmployedService = selfEmployedService;
        }

        public async Task GetSelfEmployedPayCycle()
        {
            try
            {
                IsBusy = true;
                // Without a pay calendar the request below cannot be built, so only an alert is
                // shown and the list stays empty.
                if (CachedData.Instance.CurrentEmployee.PayCalendar == null)
                {
                    await _dialogService.ShowFailedDisplayAlertView(Constants.SelfEmployed.MISSING_PAYCALENDAR, ErrorCode.MissingPayCalendar);
                }
                else
                {
                    PayPeriodCycles = new InfiniteScrollCollection<SelfEmployedInvoicePeriod>
                    {
                        OnLoadMore = async () =>
                        {
                            // On the first load the collection is empty, so ReferenceDateTime is
                            // null. After a page has loaded, the PeriodStart of its last period is
                            // sent, so the service continues from there.
                            var lastPayPeriod = PayPeriodCycles.LastOrDefault();
                            var request = new PayCyclesBySelfEmployedRequest
                            {
                                EmployeeId = CachedData.Instance.CurrentEmployee.EmployeeID,
                                CompanyId = CachedData.Instance.CurrentEmployee.CompanyID,
                                PayCalendarId = CachedData.Instance.CurrentEmployee.PayCalendar.PayCalendarId,
                                SelfEmployedStartDate = CachedData.Instance.CurrentEmployee.SelfEmployedStartDate ?? DateTime.MinValue,
                                CurrentDate = DateTime.Now,
                                ReferenceDateTime = lastPayPeriod?.PeriodStart
                            };

                            // For example, a reply with exactly PAGINATION_PAGE_SIZE items leaves
                            // loading enabled, while a shorter reply turns _hasNextPage off and no
                            // further pages are requested.
                            var payCycles = await _selfEmployedService.SelfEmployedPayCycle(request);

                            // A PageSize is 20, if we get more or less than 20 consider it the end
                            _hasNextPage = payCycles.Count == Constants.PAGINATION_PAGE_SIZE;
                            return payCycles;
                        },
                        OnCanLoadMore = () => _hasNextPage
                    };
                    // Awaiting the first page keeps IsBusy true until it arrives and routes its
                    // errors into the catch blocks below.
                    await PayPeriodCycles.LoadMoreAsync();
                }
            }
            catch (GalbeRio.Client.BaseHttpClient.APIVersion2.ApiValidationException ex)
            {
                // Validation errors from the API carry a message meant for the user, so it is
                // shown as it is.
                await _dialogService.ShowFailedDisplayAlertView(ex.Message, false);
            }
            catch (Exception ex)
            {
                // Other failures are reported with the method name under the analytics key, and
                // then a generic failure alert is shown.
                Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>
                                    {
                                        { Constants.ANALYTICS_METHOD_KEY, "InvoicePeriodViewModel.GetSelfEmployedPayCycle" }
                                    });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                // Runs on every path, including the missing calendar case and both error cases, so
                // the busy state is always cleared.
                IsBusy = false;
            }
        }

        public ICommand RefreshCommand {
            get {
                return new Command(async () => {
                    // Clearing first empties the visible list right away, before the new
                    // collection replaces it.
                    PayPeriodCycles.Clear();
                    IsRefreshing = true;
                    await GetSelfEmployedPayCycle();
                    IsRefreshing = false;
                });
            }
        }
    }
}
