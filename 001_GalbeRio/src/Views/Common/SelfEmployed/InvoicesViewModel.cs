/*
 * Loads the user's generated invoices page by page into an InfiniteScrollCollection for an
 * infinite-scroll list. GetInvoices replaces the collection with one whose callbacks fetch the
 * page after the last loaded item, decide whether more pages exist and update HasEmptyInvoice. It
 * then loads the first page itself. The load callback and OnCanLoadMore share _hasNextPage.
 * RefreshCommand clears the list and reruns GetInvoices while IsRefreshing is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.SelfEmployed;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.SelfEmployed
{
    public class InvoicesViewModel : BaseViewModel
    {
        ISelfEmployedService _selfEmployedService;
        private readonly IDialogService _dialogService;


        /// <summary>
        /// Written after each page load and read by OnCanLoadMore; it starts false, so no further
        /// page is offered until a full page has arrived.
        /// </summary>
        private bool _hasNextPage = false;
        private bool _isRefreshing = false;

        private bool _hasEmptyInvoice = false;

        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        public bool HasEmptyInvoice
        {
            get
            {
                return _hasEmptyInvoice;
            }
            set
            {
                _hasEmptyInvoice = value;
                OnPropertyChanged("HasEmptyInvoice");
            }
        }

        public InvoicesViewModel(ISelfEmployedService selfEmployedService, IDialogService dialogService)
        {
            _dialogService = dialogService;
            _selfEmployedService = selfEmployedService;
        }

        InfiniteScrollCollection<PayCycleWithInvoice> _payCyclesWithInvoices = new InfiniteScrollCollection<PayCycleWithInvoice>();
        public InfiniteScrollCollection<PayCycleWithInvoice> PayCyclesWithInvoices
        {
            get
            {
                return _payCyclesWithInvoices;
            }
            set
            {
                _payCyclesWithInvoices = value;
                OnPropertyChanged(nameof(PayCyclesWithInvoices));
                // HasEmptyInvoice is only notified here; its value changes in OnAfterLoadMore once
                // a page has been loaded.
                OnPropertyChanged(nameof(HasEmptyInvoice));
            }
        }

        public async Task GetInvoices()
        {
            try
            {
                IsBusy = true;

                // Each call builds a fresh collection, which resets paging. The callbacks read
                // PayCyclesWithInvoices when they run, so they always work on the current
                // collection.
                PayCyclesWithInvoices = new InfiniteScrollCollection<PayCycleWithInvoice>
                {
                    OnLoadMore = async () =>
                    {
                        // load the next page
                        var lastItem = PayCyclesWithInvoices.LastOrDefault();
                        // The last loaded item's EmployeeSelfEmployedInvoiceId serves as the
                        // cursor; for the first page the list is empty, so null is sent.
                        var page = await _selfEmployedService.GetGeneratedInvoices(CachedData.Instance.CurrentEmployee.EmployeeID, 
                                                                                   CachedData.Instance.CurrentEmployee.CompanyID,
                                                                                   lastItem?.EmployeeSelfEmployedInvoiceId);
                        // More pages are assumed only when a full page came back: with a page size
                        // of 20, 20 items allow another load and 13 stop paging. A null page gives
                        // a null count, which also stops paging.
                        _hasNextPage = page?.Count == Constants.PAGINATION_PAGE_SIZE;

                        return page;
                    },
                    OnCanLoadMore = () =>
                    {
                        return _hasNextPage;
                    },
                    OnAfterLoadMore = () =>
                    { 
                        HasEmptyInvoice = !PayCyclesWithInvoices.Any();
                    }
                };

                // The first page is requested directly here; later pages come through OnLoadMore
                // and OnCanLoadMore on the collection.
                await PayCyclesWithInvoices.LoadMoreAsync();
            }
            catch (ApiValidationException validationEx)
            {
                // Validation failures show the server's message; any other exception is tracked
                // and shown as a generic alert.
                await _dialogService.ShowFailedDisplayAlertView(validationEx.Message);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { Constants.ANALYTICS_METHOD_KEY, nameof(InvoicesViewModel) + "." + nameof(GetInvoices) }
                });
                await _dialogService.ShowFailedDisplayAlertView();
            }
            finally
            {
                IsBusy = false;
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Clearing first empties the visible list at once; GetInvoices then swaps in a
                    // new collection.
                    PayCyclesWithInvoices.Clear();
                    IsRefreshing = true;
                    await GetInvoices();
                    // GetInvoices handles its own exceptions, so IsRefreshing is reset even when
                    // the load fails.
                    IsRefreshing = false;
                });
            }
        }
    }
}
