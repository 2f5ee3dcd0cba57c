/*
 * Loads the site locations for one position into a paged, infinitely scrolling checkpoint list.
 * The constructor triggers the first load, and each later scroll request fetches the next server
 * page through the site location service. Paging state lives in the current page and total count
 * fields, which are reset on every reload. API and connectivity failures are shown as dialogs, and
 * any other error is reported to crash analytics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms.Extended;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.ViewModels.Checkpoint;

namespace GalbeRio.Views.Manager.SiteCheckpoint.SiteCheckpointList
{
    public class SiteCheckpointListViewModel : BaseCheckpointListViewModel
    {
        private readonly ISiteLocationService _siteLocationService;
        public PositionModel SelectedPosition;
        
        /// <summary>
        /// Index of the next page to request, taken from the page number the server last returned.
        /// </summary>
        private int _currentPage;
        /// <summary>
        /// Server-reported total number of items, used to decide whether more pages exist.
        /// </summary>
        private int _totalItemCount;

        public SiteCheckpointListViewModel(PositionModel selectedPosition, IDialogService dialogService, ISiteLocationService siteLocationService) : base(selectedPosition.Id, CheckpointListType.Site, dialogService)
        {
            _siteLocationService = siteLocationService;
            SelectedPosition = selectedPosition;
            // Reloading at construction means the list starts fetching as soon as the view model
            // exists.
            GetCheckpoints();
        }
        
        public sealed override void GetCheckpoints()
        {
            IsBusy = true;
            Checkpoints.Clear();
            _currentPage = 0;
            // While the total is zero, OnCanLoadMore is false, so only the explicit first load
            // below runs until a page reports a total.
            _totalItemCount = 0;
            // OnCanLoadMore keeps loading until the loaded count reaches the server total, for
            // example 20 items against a total of 45.
            Checkpoints = new InfiniteScrollCollection<BaseCheckpoint>
            {
                OnLoadMore = async () =>
                {
                    IsLoadingMore = true;
                    var items = new List<BaseCheckpoint>();
                    try
                    {
                        var siteLocation = await _siteLocationService.GetPaginatedSiteLocations(SelectedPosition.Id, _currentPage);
                        if (!siteLocation.Items.Any())
                        {
                            IsEmptyViewVisible = true;
                            // A page with no items shows the empty view and adds nothing to the
                            // list.
                            return null;
                        }
                        IsEmptyViewVisible = false;
                        // If the server returns Page 0 with a total of 45, the next request asks
                        // for page 1.
                        _currentPage = siteLocation.Page + 1;
                        _totalItemCount = siteLocation.TotalItemCount;
                        items = siteLocation.Items.Cast<BaseCheckpoint>().ToList();
                    }
                    catch (NoInternetException)
                    {
                        await _dialogService.ShowNoInternetExceptionAlertView();
                    }
                    catch (ApiValidationException e)
                    {
                        await _dialogService.ShowFailedDisplayAlertView(e.Message, e.ErrorCode, false);
                    }
                    catch (Exception e)
                    {
                        var properties = new Dictionary<string, string>
                        {
                            { Constants.ANALYTICS_METHOD_KEY, $"{nameof(SiteCheckpointListViewModel)}.GetSiteLocations" }
                        };
                        Crashes.TrackError(e, properties);
                    }
                    finally
                    {
                        IsLoadingMore = false;
                        IsBusy = false;
                    }

                    // After a caught exception this list is still empty, so the failed load adds
                    // no items.
                    return items;
                },
                OnCanLoadMore = () => Checkpoints.Count < _totalItemCount
            };
            // Fetches the first page. The call is not awaited, so the method returns before the
            // data arrives.
            Checkpoints.LoadMoreAsync();
        }
    }
}
