/*
 * Builds the paged list of compliance templates for one patrol site. The constructor stores the
 * site and starts the first load. LoadTemplates replaces ComplianceTemplates on the main thread
 * with an infinite-scroll collection whose OnLoadMore fetches the next page, keyed on the last
 * loaded template. A full page sets _hasNextPage, which OnCanLoadMore reports, so a short page
 * ends further loading. Failures are reported to App Center and shown in an alert, and the busy
 * flags are reset in every case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models.PatrolSites;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.ComplianceForm;
using Microsoft.AppCenter.Crashes;

namespace GalbeRio.Views.Common.ComplianceForm.ViewModel
{
    public class PatrolSiteComplianceTemplateListViewModel : BaseComplianceTemplateListViewModel
    {
        public readonly PatrolSite PatrolSite;
        public PatrolSiteComplianceTemplateListViewModel(PatrolSite patrolSite,
                                                           int customerId,
                                                           string customerName,
                                                           IDialogService dialogService,
                                                           IIncidentReportFormService incidentReportFormService) : base(customerId, customerName, dialogService, incidentReportFormService)
        {
            PatrolSite = patrolSite;
            LoadTemplates(false);
        }

        protected override void LoadTemplates(bool isGhTemplateOnly)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Assigning a new collection drops any items already loaded, so each call starts
                // again from the first page.
                ComplianceTemplates = new InfiniteScrollCollection<ComplianceTemplate>
                {
                    OnLoadMore = async () =>
                    {
                        var items = new List<ComplianceTemplate>();
                        IsLoadMore = true;
                        // Only the first page, when the collection is still empty, shows the
                        // loading placeholder and busy indicator; later pages rely on IsLoadMore
                        // alone.
                        if (!ComplianceTemplates.Any())
                        {
                            PlaceHolderMessage = LOAD_LIST_MESSAGE;
                            IsBusy = true;
                        }
                        try
                        {
                            // On the first call lastOrder is null, so both cursor arguments are
                            // null; afterwards the last item's form name and ID tell the service
                            // where the next page starts.
                            var lastOrder = ComplianceTemplates.LastOrDefault();
                            items = await _incidentReportFormService.GetPatrolSiteTemplates(PatrolSite.Id,
                                                                                          string.Empty,
                                                                                          lastOrder?.FormName,
                                                                                          lastOrder?.ComplianceFormTemplateID);
                            // Only a page of exactly PAGINATION_PAGE_SIZE items allows another
                            // load, so a list whose last page is exactly full costs one more
                            // request that returns nothing.
                            _hasNextPage = (items.Count == Constants.PAGINATION_PAGE_SIZE);
                        }
                        catch (Exception ex)
                        {
                            var attributes = new Dictionary<string, string>
                                                {
                                                    {
                                                        GalbeRio.Common.Constants.ANALYTICS_METHOD_KEY,
                                                        "PatrolSiteComplianceTemplateListViewModel.Loadtemplates"
                                                    }
                                                };
                            // On failure items stays an empty list, so nothing is appended and
                            // _hasNextPage keeps its earlier value.
                            Crashes.TrackError(ex, attributes);
                            await _dialogService.ShowDisplayAlertView(GalbeRio.Common.Constants.ALERTVIEW_FAILED_TITLE, GalbeRio.Common.Constants.ALERTVIEW_FAILED_MESSAGE, GalbeRio.Common.Constants.ALERTVIEW_OK, false);
                        }
                        finally
                        {
                            // Both flags are cleared whether the fetch succeeded or threw,
                            // including IsBusy, which only the first page sets.
                            IsLoadMore = false;
                            IsBusy = false;
                        }
                        return items;
                    },
                    OnCanLoadMore = () => _hasNextPage
                };

                // The returned task is not awaited, so the constructor returns before the first
                // page arrives.
                ComplianceTemplates.LoadMoreAsync();
            });
        }
    }
}
