/*
 * Loads a patrol site's checkpoints page by page into the bound infinite-scroll collection. Each
 * page request sends the id and name of the last checkpoint received as a cursor. A page that
 * comes back full allows another load. GetCheckpoints resets the cursor and replaces the
 * collection, and the constructor calls it so the first page starts loading as soon as the view
 * model is built. Errors are shown as alerts, and a failed page adds nothing.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using Xamarin.Forms.Extended;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models.PatrolSites;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Helpers;
using Xamarin.Essentials;
using System.Linq;
using APIVersion2 = GalbeRio.Client.BaseHttpClient.APIVersion2;

namespace GalbeRio.ViewModels.Checkpoint
{
    public class PatrolSiteCheckpointListViewModel : BaseCheckpointListViewModel
    {
        private readonly IPatrolSiteCheckpointService _patrolSiteCheckpointService;

        private readonly PatrolSite _patrolSite;

        /// <summary>
        /// True only while the last page came back full; OnCanLoadMore reads it.
        /// </summary>
        private bool _hasNextPage = false;

        /// <summary>
        /// The last checkpoint received. Null means start from the first page, which is requested
        /// with id 0 and an empty name.
        /// </summary>
        private BaseCheckpoint _referenceCheckpoint = null;

        public PatrolSiteCheckpointListViewModel(PatrolSite patrolSite, IDialogService dialogService, IPatrolSiteCheckpointService patrolSiteCheckpointService) : base(patrolSite.Id, CheckpointListType.PatrolSite, dialogService)
        {
            _patrolSiteCheckpointService = patrolSiteCheckpointService;

            _patrolSite = patrolSite;

            this.GetCheckpoints();
        }

        public sealed override void GetCheckpoints()
        {
            IsBusy = true;

            // The old instance is cleared first, so anything still bound to it is emptied before
            // the new collection is assigned.
            this.Checkpoints.Clear();

            _referenceCheckpoint = null;

            this.Checkpoints = new InfiniteScrollCollection<BaseCheckpoint>
            {
                OnLoadMore = async () =>
                {
                    IsLoadingMore = true;

                    var items = new List<BaseCheckpoint>();

                    // If the request fails, items stays an empty list and _hasNextPage keeps its
                    // earlier value.
                    try
                    {
                        var patrolSiteCheckpoints = await _patrolSiteCheckpointService.GetPatrolSiteLocationCheckpointByPatrolSiteId(_patrolSite.Id, _referenceCheckpoint?.Id ?? 0, _referenceCheckpoint?.Name ?? string.Empty, Constants.PAGINATION_PAGE_SIZE);

                        // An empty page sets this back to null. No further load follows, because
                        // the count check below gives false.
                        _referenceCheckpoint = patrolSiteCheckpoints.LastOrDefault();

                        // A full page means more may follow. When the total is an exact multiple
                        // of the page size, one extra request returns nothing and adds no items.
                        _hasNextPage = patrolSiteCheckpoints.Count == Constants.PAGINATION_PAGE_SIZE;

                        // The empty view appears only when nothing has loaded yet and this page is
                        // also empty; a later empty page hides it instead.
                        if (Checkpoints.Any() == false && patrolSiteCheckpoints.Any() == false)
                        {
                            IsEmptyViewVisible = true;

                            return null;
                        }

                        IsEmptyViewVisible = false;

                        items = patrolSiteCheckpoints.Cast<BaseCheckpoint>().ToList();
                    }
                    catch (NoInternetException)
                    {
                        await _dialogService.ShowNoInternetExceptionAlertView();
                    }
                    catch (APIVersion2.ApiValidationException exception)
                    {
                        await _dialogService.ShowFailedDisplayAlertView(exception.GetFirstErrorMessage(), false);
                    }
                    catch (Exception ex)
                    {
                        var properties = new Dictionary<string, string>
                        {
                            { Constants.ANALYTICS_METHOD_KEY, "PatrolSiteCheckpointListViewModel.GetCheckpoints" }
                        };

                        Crashes.TrackError(ex, properties);

                        await _dialogService.ShowFailedDisplayAlertView(false);
                    }
                    finally
                    {
                        IsLoadingMore = false;

                        // IsBusy, set at the start of GetCheckpoints, is cleared when a page ends,
                        // whether it succeeded or not.
                        IsBusy = false;
                    }

                    return items;
                },
                OnCanLoadMore = () =>
                {
                    return _hasNextPage;
                }
            };

            // Starts the first page without waiting for it; results arrive through OnLoadMore.
            this.Checkpoints.LoadMoreAsync();
        }
    }
}
