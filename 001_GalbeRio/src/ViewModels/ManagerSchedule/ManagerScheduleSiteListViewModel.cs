/*
 * Loads a customer's positions into a paged, infinitely scrolling list that is filtered by search
 * text. LoadItems builds a fresh collection. Its load-more callback asks the position service for
 * the page after the last position received, sending that position's id and name as the reference,
 * and judges from the page size whether another page exists. InitialLoad wraps the first load in
 * the busy flag. RefreshCommand resets the list and the reference before loading again. API,
 * connectivity and other errors are reported through dialogs instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using GalbeRio.Client;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Services;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Helpers;
using GalbeRio.UtilityClass;

namespace GalbeRio.ViewModels.ManagerSchedule
{
    public class ManagerScheduleSiteListViewModel : BaseViewModel
    {
        string _searchText = string.Empty;
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                OnPropertyChanged(nameof(SearchText));
            }
        }

        InfiniteScrollCollection<PositionModel> _positions = new InfiniteScrollCollection<PositionModel>();
        public InfiniteScrollCollection<PositionModel> Positions
        {
            get { return _positions; }
            set
            {
                _positions = value;
                OnPropertyChanged(nameof(Positions));
            }
        }

        bool _isRefreshing;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        bool _isLoadingNextPage;
        public bool IsLoadingNextPage
        {
            get { return _isLoadingNextPage; }
            set
            {
                _isLoadingNextPage = value;
                OnPropertyChanged(nameof(IsLoadingNextPage));
            }
        }

        readonly IPositionService _positionService;
        readonly IDialogService _dialogService;
        /// <summary>
        /// Paging reference: the last item of the most recent page, or null before any page has
        /// arrived. Its id (0 when null) and name go with the next request.
        /// </summary>
        PositionModel _lastReferencePosition;
        /// <summary>
        /// Read by OnCanLoadMore and set only after a page returns, so it stays false until the
        /// first fetch finishes.
        /// </summary>
        bool _hasNextPage;
        readonly int _customerId;
        public ManagerScheduleSiteListViewModel(int customerId, IPositionService positionService, IDialogService dialogService)
        {
            _positionService = positionService;
            _dialogService = dialogService;
            _customerId = customerId;
        }

        public async Task LoadItems()
        {
            try
            {
                // The callbacks read SearchText and the reference field on every call, so a
                // changed search text applies to the next page fetched.
                Positions = new InfiniteScrollCollection<PositionModel>
                {
                    OnLoadMore = async () =>
                    {
                        IsLoadingNextPage = true;
                        try
                        {

                        var listModel = new List<PositionModel>();
                        // Directors and managers always pass false as the third argument. Other
                        // roles pass true unless their cached claim allows viewing all sites.
                        switch (UserDefaultsManager.CurrentUserRole.ToEnum<RoleType>())
                        {
                            case RoleType.Director:
                            case RoleType.Manager:
                                listModel = await _positionService.GetManagedPositionsWithDetail(UserDefaultsManager.CurrentUserCompanyId, UserDefaultsManager.CurrentUserEmployeeId, false, _customerId,  referenceId: _lastReferencePosition?.PositionId ?? 0, referenceName: _lastReferencePosition?.PositionName, searchText: SearchText);
                                break;
                            default:
                                listModel = await _positionService.GetManagedPositionsWithDetail(UserDefaultsManager.CurrentUserCompanyId, UserDefaultsManager.CurrentUserEmployeeId, !CachedData.Instance.EmployeeClaim.CanViewAllSite, _customerId, referenceId: _lastReferencePosition?.PositionId ?? 0, referenceName: _lastReferencePosition?.PositionName, searchText: SearchText);
                                break;
                        }

                        // An empty page sets this to null. _hasNextPage is then false, so no
                        // further load follows from it.
                        _lastReferencePosition = listModel.LastOrDefault();

                        // A full page, exactly PAGINATION_PAGE_SIZE items, means more may follow,
                        // and a shorter page ends paging. When the total is an exact multiple of
                        // the page size, one extra request returns empty and paging then stops.
                        if (listModel.Count == GalbeRio.Common.Constants.PAGINATION_PAGE_SIZE)
                            _hasNextPage = true;
                        else
                            _hasNextPage = false;

                        return listModel;
                        }
                        finally
                        {
                            IsLoadingNextPage = false;
                        }

                    },
                    OnCanLoadMore = () => _hasNextPage
                };

                // Fetches the first page directly. Later pages are requested by the collection
                // while OnCanLoadMore returns true.
                await Positions.LoadMoreAsync();
            }
            catch (ApiValidationException ex)
            {
                // Validation failures show the server's message and code to the user.
                var error = ex.GetValidationResult();
                await _dialogService.ShowFailedDisplayAlertView(error.Message, error.Code, false);
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
              // Cleared here as well as in the callback so the indicator also stops when a
              // request throws.
              IsLoadingNextPage = false;
            }
        }

        public async Task InitialLoad()
        {
            // LoadItems handles its own request errors, so this flag is cleared once it returns.
            IsBusy = true;
            await LoadItems();
            IsBusy = false;
        }

        public ICommand RefreshCommand
        {
            get
            {
                // A new Command instance is built each time the property is read.
                return new Command(async (item) => {
                    IsRefreshing = true;
                    // Clearing the items and the reference makes the reload begin at the first
                    // page. LoadItems then installs a new collection in any case.
                    Positions.Clear();
                    _lastReferencePosition = null;
                    await LoadItems();
                    IsRefreshing = false;
                });
            }
        }
    }
}
