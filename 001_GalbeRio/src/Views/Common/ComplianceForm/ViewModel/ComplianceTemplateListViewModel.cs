/*
 * Pages through the compliance templates a position may report on, using an infinite-scroll
 * collection. Its load callback asks the incident report service for the page that follows the
 * last loaded template. Each LoadTemplates call builds a new collection on the main thread and
 * starts the first load at once. Later pages load only while OnCanLoadMore, which reads
 * _hasNextPage, allows it. The base class gets the position's customer ID, or the type's default
 * value when it has none, and its customer name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.ComplianceForm;
using Microsoft.AppCenter.Crashes;

namespace GalbeRio.Views.Common.ComplianceForm.ViewModel
{
    /// <summary>
    /// Templates a site (position) may report on; occurrence log templates are left out, since
    /// they have their own screens.
    /// </summary>
    public class ComplianceTemplateListViewModel : BaseComplianceTemplateListViewModel
    {
        public readonly PositionModel Position;

        public ComplianceTemplateListViewModel(bool isGhTemplateOnly,
                                               PositionModel position,
                                               IDialogService dialogService,
                                               IIncidentReportFormService incidentReportFormService) : base(position.CustomerID.GetValueOrDefault(), position.CustomerName, dialogService, incidentReportFormService)
        {
            // Position must be set before LoadTemplates, because the load callback reads
            // Position.Id.
            Position = position;
            LoadTemplates(isGhTemplateOnly);
        }

        protected override void LoadTemplates(bool isGhTemplateOnly)
        {
            // The bound collection is replaced and filled on the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                ComplianceTemplates = new InfiniteScrollCollection<ComplianceTemplate>
                {
                    OnLoadMore = async () =>
                    {
                        var items = new List<ComplianceTemplate>();
                        IsLoadMore = true;
                        // The placeholder message and the full busy state show only while the list
                        // is still empty. Later pages only set IsLoadMore.
                        if (!ComplianceTemplates.Any())
                        {
                            PlaceHolderMessage = LOAD_LIST_MESSAGE;
                            IsBusy = true;
                        }
                        try
                        {
                            // The last loaded template's name and ID mark where the next page
                            // starts; both are null on the first load.
                            var lastOrder = ComplianceTemplates.LastOrDefault();
                            items = await _incidentReportFormService.GetTemplates(Position.Id,
                                                                                  isGhTemplateOnly,
                                                                                  string.Empty,
                                                                                  true,
                                                                                  lastOrder?.FormName,
                                                                                  lastOrder?.ComplianceFormTemplateID);
                            // A full page is 20 items; a shorter page ends paging.
                            _hasNextPage = (items.Count == GalbeRio.Common.Constants.PAGINATION_PAGE_SIZE);
                        }
                        catch (NoInternetException)
                        {
                            await _dialogService.ShowNoInternetExceptionAlertView();
                        }
                        catch (Exception ex)
                        {
                            // The error goes to crash analytics, tagged with this method's name,
                            // before the alert is shown.
                            Crashes.TrackError(ex, new Dictionary<string, string> { { GalbeRio.Common.Constants.ANALYTICS_METHOD_KEY, "ComplianceTemplateListViewModel.LoadTemplates" } });
                            await _dialogService.ShowDisplayAlertView(GalbeRio.Common.Constants.ALERTVIEW_FAILED_TITLE, GalbeRio.Common.Constants.ALERTVIEW_FAILED_MESSAGE, GalbeRio.Common.Constants.ALERTVIEW_OK, false);
                        }
                        finally
                        {
                            // Both flags are cleared even after a failure, so the list never stays
                            // in a loading state.
                            IsLoadMore = false;
                            IsBusy = false;
                        }
                        // After a caught failure, items is still the empty list made at the start.
                        // The collection gains nothing, and _hasNextPage keeps its earlier value.
                        return items;
                    },
                    OnCanLoadMore = () => _hasNextPage
                };

                // The returned task is not awaited. The view keeps the collection and can ask it
                // for more pages later.
                ComplianceTemplates.LoadMoreAsync();
            });
        }
    }
}
