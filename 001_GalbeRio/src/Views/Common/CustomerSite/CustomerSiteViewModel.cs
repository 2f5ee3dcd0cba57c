/*
 * Loads the customer's sites from the company service page by page into an infinite-scroll
 * collection bound to the list. RefreshCommand, which the constructor also runs, builds a new
 * collection and resets the counters, so each refresh starts from the first page again.
 * _currentPage and _totalItemCount are shared by two callbacks. The load callback updates them
 * from each reply, and the can-load check compares the loaded count with the total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.CustomerSite
{
    /// <summary>
    /// The sites of the customer account signed in, page by page.
    /// </summary>
    public class CustomerSiteViewModel : BaseViewModel
    {
        #region Private Fields

        readonly IDialogService _dialogService;
        readonly ICompanyService _companyService;

        InfiniteScrollCollection<PositionModel> _sites = new InfiniteScrollCollection<PositionModel>();
        /// <summary>
        /// The page number sent with the next request. It is 0 at the start of each refresh.
        /// </summary>
        int _currentPage;
        /// <summary>
        /// The total reported by the server. Loading stops once Sites holds this many items.
        /// </summary>
        int _totalItemCount;
        bool _isRefreshing;
        bool _isEmptyViewVisible;

        #endregion

        #region Public Properties

        public InfiniteScrollCollection<PositionModel> Sites
        {
            get => _sites;
            set
            {
                _sites = value;
                OnPropertyChanged(nameof(Sites));
            }
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        public bool IsEmptyViewVisible
        {
            get => _isEmptyViewVisible;
            set
            {
                _isEmptyViewVisible = value;
                OnPropertyChanged(nameof(IsEmptyViewVisible));
            }
        }

        public string EmptyViewMessage => Constants.ALERTVIEW_CUSTOMER_HAS_NO_SITE_MESSAGE;

        #endregion

        #region Constructor

        public CustomerSiteViewModel(IDialogService dialogService, ICompanyService companyService)
        {
            _dialogService = dialogService;
            _companyService = companyService;

            // This starts the first load. The constructor does not wait for it.
            RefreshCommand.Execute(null);
        }

        #endregion

        #region ICommand Implementations

        /// <summary>
        /// The property is expression-bodied, so each read creates a new Command object.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () =>
        {
            IsRefreshing = true;
            await RequestSites();
            IsRefreshing = false;
        });

        #endregion

        #region Private Methods

        async Task RequestSites()
        {
            try
            {
                IsBusy = true;

                // The counters are reset before the new collection is made, so its first request
                // asks for page 0 with no total known.
                _currentPage = 0;
                _totalItemCount = 0;
                Sites = new InfiniteScrollCollection<PositionModel>
                {
                    OnLoadMore = async () =>
                    {
                        // For example, if page 0 comes back with 20 items and a total of 45, the
                        // next request asks for page 1. Loading goes on while Sites.Count is below
                        // 45.
                        var page = await _companyService.GetCustomerSites(_currentPage);

                        // The next page is the server's reported page plus one.
                        _currentPage = page.Page + 1;
                        _totalItemCount = page.TotalItemCount;
                        return page.Items;
                    },
                    OnCanLoadMore = () => Sites.Count < _totalItemCount,
                    OnAfterLoadMore = () =>
                    {
                        // This runs after every load, so the empty view appears only when a
                        // finished load leaves the list empty.
                        IsEmptyViewVisible = !Sites.Any();
                    }
                };

                // Only this first page is awaited here, so only its errors reach the catch blocks
                // below. Later pages are requested through the collection, outside this try block.
                await Sites.LoadMoreAsync();
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (ApiValidationException ex)
            {
                // This API version's exception carries its message and error code directly.
                await _dialogService.ShowFailedDisplayAlertView(ex.Message, ex.ErrorCode, false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { Constants.ANALYTICS_METHOD_KEY, nameof(CustomerSiteViewModel) + "." + nameof(RequestSites) }
                });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                // Busy is cleared even after a failure. IsRefreshing is reset by the command after
                // this method returns.
                IsBusy = false;
            }
        }

        #endregion
    }
}
