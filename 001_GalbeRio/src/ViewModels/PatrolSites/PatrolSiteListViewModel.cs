/*
 * Shows the company's patrol sites as an infinite-scroll list filtered by SearchText, and tracks
 * whether the employee has a patrol in progress. RequestPatrolSites replaces PatrolSites with a
 * fresh collection whose load-more callback fetches the page after the last loaded site. The
 * _hasNextPage flag, written by each fetch, decides whether scrolling asks for more.
 * GetPatrolActivityStatus first reloads the in-progress activity, then, when asked, reloads the
 * list and raises NavigateToPatrolFeaturePage. Each request catches its own errors, shows them
 * through the dialog service and sends unexpected ones to App Center Crashes.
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
using GalbeRio.Client.Models.PatrolSites;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Helpers;

namespace GalbeRio.ViewModels.PatrolSites
{
    /// <summary>
    /// The company's patrol sites in pages of 20, filtered by the search text, and the patrol the
    /// employee is on, if any.
    /// </summary>
    public class PatrolSiteListViewModel : BaseViewModel
    {
        #region Private Fields

        readonly IPatrolSiteService _patrolSiteService;
        readonly IPatrolActivityService _patrolActivityService;
        readonly IDialogService _dialogService;

        /// <summary>
        /// Empty until the first RequestPatrolSites call replaces it with a collection that has
        /// load callbacks.
        /// </summary>
        InfiniteScrollCollection<PatrolSite> _patrolSites = new InfiniteScrollCollection<PatrolSite>();
        PatrolActivity _currentPatrolActivity;
        string _searchText;
        bool _isRefreshing;
        bool _isEmptyViewVisible;
        /// <summary>
        /// Written by each page fetch in OnLoadMore and read by OnCanLoadMore; a full page means
        /// more sites may follow.
        /// </summary>
        bool _hasNextPage;

        #endregion

        #region Public Properties

        /// <summary>
        /// Raised to open the patrol in progress.
        /// </summary>
        public EventHandler<PatrolActivity> NavigateToPatrolFeaturePage;

        public InfiniteScrollCollection<PatrolSite> PatrolSites
        {
            get => _patrolSites;
            set
            {
                _patrolSites = value;
                OnPropertyChanged(nameof(PatrolSites));
            }
        }

        /// <summary>
        /// The last "in" activity, while its patrol has not ended; null otherwise.
        /// </summary>
        public PatrolActivity CurrentPatrolActivity
        {
            get => _currentPatrolActivity;
            set
            {
                _currentPatrolActivity = value;
                OnPropertyChanged(nameof(CurrentPatrolActivity));
                // HasCurrentPatrolActivity is derived from this value, so it is raised together
                // with it.
                OnPropertyChanged(nameof(HasCurrentPatrolActivity));
            }
        }

        public bool HasCurrentPatrolActivity => CurrentPatrolActivity != null;

        public string SearchText
        {
            get => _searchText;
            set
            {
                // Changing the text does not reload anything by itself; OnLoadMore reads it at
                // each page fetch, so a refresh is needed to restart from the first page with the
                // new filter.
                _searchText = value;
                OnPropertyChanged(nameof(SearchText));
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

        public PatrolSiteListViewModel(IPatrolSiteService patrolSiteService, IPatrolActivityService patrolActivityService, IDialogService dialogService)
        {
            _patrolSiteService = patrolSiteService;
            _patrolActivityService = patrolActivityService;
            _dialogService = dialogService;
        }

        #endregion

        #region ICommand Implementations

        /// <summary>
        /// Reloads the list from the first page with the current search text.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () =>
        {
            IsRefreshing = true;
            await RequestPatrolSites();
            // RequestPatrolSites catches its own exceptions, so the refresh indicator is cleared
            // even after a failed request.
            IsRefreshing = false;
        });

        /// <summary>
        /// Reloads the patrol in progress. With true, the list is reloaded too and the patrol in
        /// progress is opened; false only refreshes the status, as after returning from a patrol.
        /// </summary>
        public ICommand GetPatrolActivityStatus => new Command<bool>(async (isOpeningCurrentPatrol) =>
        {
            await RequestPatrolActivityStatus();

            // With false only the status is refreshed; the list and navigation are left untouched.
            if (!isOpeningCurrentPatrol)
            {
                return;
            }

            // The list is reloaded before navigating, so it is current when the user comes back
            // from the patrol.
            await RequestPatrolSites();

            // Navigation happens only when the last activity is an in-progress "in" activity.
            if (CurrentPatrolActivity != null)
            {
                NavigateToPatrolFeaturePage?.Invoke(this, CurrentPatrolActivity);
            }
        });

        #endregion

        #region Private Methods

        async Task RequestPatrolActivityStatus()
        {
            try
            {
                var lastPatrolActivity = await _patrolActivityService.GetEmployeeLastInInRangeActivity();

                // Only an "in" activity is a patrol still in progress.
                CurrentPatrolActivity = lastPatrolActivity?.Activity?.ToLower() == Constants.PATROL_SITE_IN ? lastPatrolActivity : null;
            }
            catch (NoInternetException)
            {
                // On any caught error CurrentPatrolActivity keeps its previous value, so
                // GetPatrolActivityStatus can still navigate with it.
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
                    { Constants.ANALYTICS_METHOD_KEY, nameof(PatrolSiteListViewModel) + "." + nameof(RequestPatrolActivityStatus) }
                });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
        }

        async Task RequestPatrolSites()
        {
            try
            {
                IsBusy = true;

                // A new collection drops the pages of the previous search; the callbacks read
                // PatrolSites, so they always act on the collection currently assigned.
                PatrolSites = new InfiniteScrollCollection<PatrolSite>
                {
                    OnLoadMore = async () =>
                    {
                        // Keyset paging: the last loaded site's id and name mark where the next
                        // page begins.
                        var lastPatrolSite = PatrolSites.LastOrDefault();
                        // On the first call the collection is empty, so null id and name are sent;
                        // later calls pass the last loaded site's id and name.
                        var page = await _patrolSiteService.GetPatrolSites(SearchText, UserDefaultsManager.CurrentUserCompanyId,
                                                                           lastPatrolSite?.Id, lastPatrolSite?.Name, Constants.PAGINATION_PAGE_SIZE);

                        // A short or null page ends paging: a page with fewer sites than
                        // PAGINATION_PAGE_SIZE sets this false, and OnCanLoadMore then stops
                        // further loads.
                        _hasNextPage = page?.Count == Constants.PAGINATION_PAGE_SIZE;
                        return page;
                    },
                    OnCanLoadMore = () => _hasNextPage,
                    OnAfterLoadMore = () =>
                    {
                        // Checked after every load, so a search matching nothing leaves the
                        // collection empty and shows the empty view.
                        IsEmptyViewVisible = !PatrolSites.Any();
                    }
                };

                // Fetches the first page; later pages load when the collection asks for more.
                await PatrolSites.LoadMoreAsync();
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
                    { Constants.ANALYTICS_METHOD_KEY, nameof(PatrolSiteListViewModel) + "." + nameof(RequestPatrolSites) }
                });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                // Cleared on success and on every caught error.
                IsBusy = false;
            }
        }

        #endregion
    }
}
