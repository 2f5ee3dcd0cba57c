/*
 * Loads the employee's wage advancement history a page at a time into an infinite-scroll
 * collection bound by the view. Each refresh replaces the collection with a new one whose
 * load-more callback asks the service for the lines after the last one loaded, so paging restarts
 * from the top. The shared _hasNextPage flag is set from the size of each page and tells the
 * collection whether to ask again. The empty view shows when nothing was loaded. Network,
 * validation and other failures each get their own dialog, and unexpected ones are also reported
 * to App Center Crashes.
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
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.WadgeAdvancement;

namespace GalbeRio.ViewModels.WadgeAdvancement
{
    /// <summary>
    /// The employee's wage advancement ledger, newest first, in pages of 20.
    /// </summary>
    public class WageAdvancementHistoryViewModel : BaseViewModel
    {
        #region Private Fields

        readonly IWageAdvancementService _wageAdvancementService;
        readonly IDialogService _dialogService;

        /// <summary>
        /// Replaced whole on each refresh, not cleared; the setter raises the change so the list
        /// rebinds.
        /// </summary>
        InfiniteScrollCollection<EmployeeWageAdvancementLedger> _ledgers = new InfiniteScrollCollection<EmployeeWageAdvancementLedger>();
        /// <summary>
        /// True only while the last page came back full; it starts false, so more is asked for only
        /// after a full page.
        /// </summary>
        bool _hasNextPage;
        bool _isRefreshing;
        bool _isEmptyViewVisible;

        #endregion

        #region Public Properties

        public InfiniteScrollCollection<EmployeeWageAdvancementLedger> Ledgers
        {
            get => _ledgers;
            set
            {
                _ledgers = value;
                OnPropertyChanged(nameof(Ledgers));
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

        #endregion

        #region Constructor

        public WageAdvancementHistoryViewModel(IWageAdvancementService wageAdvancementService, IDialogService dialogService)
        {
            _wageAdvancementService = wageAdvancementService;
            _dialogService = dialogService;
        }

        #endregion

        #region ICommand Implementations

        /// <summary>
        /// Reloads the history from the first page.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () =>
        {
            // The spinner stays on until the first page has loaded or failed; RequestHistory
            // catches its own errors, so it is always turned off again.
            IsRefreshing = true;
            await RequestHistory();
            IsRefreshing = false;
        });

        #endregion

        #region Private Methods

        async Task RequestHistory()
        {
            try
            {
                IsBusy = true;

                // A new collection drops the old lines and the old paging position at once; the
                // callbacks read Ledgers, so later loads follow the new collection.
                Ledgers = new InfiniteScrollCollection<EmployeeWageAdvancementLedger>
                {
                    OnLoadMore = async () =>
                    {
                        // The last loaded line is the paging reference of the next page.
                        var lastLedger = Ledgers.LastOrDefault();
                        // On the first page the collection is empty, so the reference is null; the
                        // middle argument is always null here.
                        var page = await _wageAdvancementService.GetEmployeeWageHistory(lastLedger?.Id, null, Constants.PAGINATION_PAGE_SIZE);

                        // A full page means more may follow: with pages of 20, a page of 20 keeps
                        // paging on, while a page of 7 or a null result stops it.
                        _hasNextPage = page?.Count == Constants.PAGINATION_PAGE_SIZE;
                        return page;
                    },
                    OnCanLoadMore = () => _hasNextPage,
                    OnAfterLoadMore = () =>
                    {
                        IsEmptyViewVisible = !Ledgers.Any();
                    }
                };

                // The first page is loaded here explicitly; later pages come only through the
                // collection's load-more calls, and only while OnCanLoadMore allows them.
                await Ledgers.LoadMoreAsync();
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (ApiValidationException ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(ex.GetFirstErrorMessage(), false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { Constants.ANALYTICS_METHOD_KEY, nameof(WageAdvancementHistoryViewModel) + "." + nameof(RequestHistory) }
                });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                // Runs on every path, failures included, so the busy state never sticks.
                IsBusy = false;
            }
        }

        #endregion
    }
}
