/*
 * Feeds a paged selection list for one selection kind. RefreshCommand runs LoadItems, which resets
 * the paging state and, on the main thread, replaces Items with an InfiniteScrollCollection. That
 * collection's OnLoadMore fetches a page through GetPaginatedItems, and its OnCanLoadMore decides
 * whether another page may follow. GetPaginatedItems switches on Type to call one service per kind
 * and uses one of two paging schemes. Page-number kinds advance _currentPage and record
 * _totalItemCount. Kinds in _secondaryEndpoints pass the last item of the previous page as
 * _referenceObject and set _hasNextPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models;
using GalbeRio.Client.Models.PatrolSites;
using GalbeRio.Client.Services;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Helpers;
using GalbeRio.UtilityClass;
using GalbeRio.ViewModels;

namespace GalbeRio.CustomViews.SelectionListView
{
    public class PaginatedSelectionListViewPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Page index sent to the page-number services; after each fetch it becomes the returned
        /// Page + 1.
        /// </summary>
        int _currentPage;
        /// <summary>
        /// Total reported by the page-number services; OnCanLoadMore compares the loaded count
        /// against it.
        /// </summary>
        int _totalItemCount;
        /// <summary>
        /// Optional keys from the constructor; some branches read them with .Value, which throws
        /// InvalidOperationException when they are null.
        /// </summary>
        int? _key1;
        int? _key2;
        /// <summary>
        /// Kinds that page from the last item received and get no total count, so OnCanLoadMore
        /// uses _hasNextPage for them.
        /// </summary>
        private List<PaginatedSelectionType> _secondaryEndpoints = new List<PaginatedSelectionType> { PaginatedSelectionType.ManagerScheduleSitePositionSelection,
                                                                                        PaginatedSelectionType.ManagedCustomerList,
                                                                                        PaginatedSelectionType.ManagedSites,
                                                                                        PaginatedSelectionType.Employees,
                                                                                        PaginatedSelectionType.IncidentReportTemplates,
                                                                                        PaginatedSelectionType.PatrolSites};
        /// <summary>
        /// Last item of the previous page for the reference-paged kinds; null means start from the
        /// beginning, so ids go out as 0 or null.
        /// </summary>
        private object _referenceObject;
        /// <summary>
        /// True when the last reference-paged fetch returned a full page, so a full final page
        /// leads to one more fetch that returns fewer items.
        /// </summary>
        private bool _hasNextPage;

        /// <summary>
        /// Sent with most fetches, but not for CustomerList or ManagerScheduleRoleSelection.
        /// Setting it does not reload anything; a refresh is needed.
        /// </summary>
        string _searchText = string.Empty;
        public string SearchText
        {
            get
            {
                return _searchText;
            }
            set
            {
                _searchText = value;
                OnPropertyChanged(nameof(SearchText));
            }
        }

        string _title = string.Empty;
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
        /// <summary>
        /// The whole collection is replaced in LoadItems, so the setter's notification is what lets
        /// a bound view see the new instance.
        /// </summary>
        private InfiniteScrollCollection<BaseSelectionModel> _items = new InfiniteScrollCollection<BaseSelectionModel>();
        public InfiniteScrollCollection<BaseSelectionModel> Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }
        /// <summary>
        /// Picks both the service branch and the paging scheme.
        /// </summary>
        PaginatedSelectionType Type { get; set; }
        /// <summary>
        /// Only stores its arguments; nothing loads until RefreshCommand runs.
        /// </summary>
        public PaginatedSelectionListViewPageViewModel(PaginatedSelectionType type, string title, int? key1 = null, int? key2 = null)
        {
            Type = type;
            Title = title;
            _key1 = key1;
            _key2 = key2;
        }

        /// <summary>
        /// Builds a new Command on every get; RefreshCommand is its only user.
        /// </summary>
        ICommand LoadItemsCommand
        {
            get
            {
                return new Command((item) =>
                {
                    LoadItems();
                });
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                return new Command((item) =>
                {
                    // LoadItems resets this counter again, so refreshing always starts from the
                    // first page.
                    _currentPage = 0;

                    LoadItemsCommand.Execute(null);
                });
            }
        }

        /// <summary>
        /// Empties the old collection and resets every piece of paging state before the new
        /// collection asks for its first page. Without this, the first fetch would continue from a
        /// stale page number or reference item.
        /// </summary>
        private void LoadItems()
        {
            Items.Clear();
            _totalItemCount = 0;
            _currentPage = 0;
            _hasNextPage = false;
            _referenceObject = null;

            // Items is bound to the view, so it is swapped and its first load is started on the UI
            // thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                Items = new InfiniteScrollCollection<BaseSelectionModel>
                {
                    OnLoadMore = async () =>
                    {
                        // While IsBusy is set, OnCanLoadMore returns false, which keeps page loads
                        // from overlapping.
                        IsBusy = true;
                        // load the next page
                        List<BaseSelectionModel> items = new List<BaseSelectionModel>();
                        // Any service exception is swallowed and items stays empty, so nothing is
                        // appended and the paging state keeps its last values.
                        try
                        {
                            items = await GetPaginatedItems();
                        }
                        catch (Exception)
                        {                            
                        }
                        finally
                        {
                            // IsBusy is cleared whether the fetch succeeded or failed, so
                            // scrolling can request a page again.
                            IsBusy = false;
                        }

                        // return the items that need to be added
                        return items;
                    },
                    // Optionally set whether it is possible to load more
                    OnCanLoadMore = () =>
                    {
                         // Returns whether we are currently not busy 
                         if (!IsBusy)
                         {
                             // secondary list has no total count
                             // this will now check for the next page
                             if (_secondaryEndpoints.Contains(Type))
                             {
                                 // will check for next page
                                 return _hasNextPage;
                             }
                             else
                             {
                                 // check if there are still items to return                                
                                 return Items.Count < _totalItemCount;
                             }
                         }

                         // A page is already being fetched. When not busy, for example for
                         // CustomerList with 20 of 45 items loaded, the branch above returns true.
                         return false;
                    }
                };

                // Starts the first page without awaiting it; later pages are requested by the
                // collection as the list scrolls.
                Items.LoadMoreAsync();
            });
        }

        /// <summary>
        /// Returns an empty list for kinds with no branch and when a reference-paged service
        /// returns null.
        /// </summary>
        private async Task<List<BaseSelectionModel>> GetPaginatedItems()
        {
            List<BaseSelectionModel> items = new List<BaseSelectionModel>();
            switch (Type)
            {
                case PaginatedSelectionType.CustomerList:

                    // Sends the user role but no search text.
                    var result = await DependencyService.Get<ILocationsService>().GetPaginatedLocations(_currentPage, UserDefaultsManager.CurrentUserRole);

                    // For example, a returned Page of 2 makes the next request ask for page 3.
                    _currentPage = result.Page + 1;
                    _totalItemCount = result.TotalItemCount;

                    items = result.Items.Cast<BaseSelectionModel>().ToList();
                    break;
                case PaginatedSelectionType.ManagerScheduleServiceSelection:

                    // Requires both keys to be set.
                    var serviceResult = await DependencyService.Get<IScheduleService>().GetCustomerRates(SearchText, _key1.Value, _key2.Value, _currentPage);
                    _currentPage = serviceResult.Page + 1;
                    _totalItemCount = serviceResult.TotalItemCount;

                    items = serviceResult.Items.Cast<BaseSelectionModel>().ToList();
                    break;
                case PaginatedSelectionType.ManagerScheduleRoleSelection:

                    var roleTemplateResult = await DependencyService.Get<IComplianceRoleTemplateService>().GetComplianceRoleTemplates(_currentPage);
                    _currentPage = roleTemplateResult.Page + 1;
                    _totalItemCount = roleTemplateResult.TotalItemCount;

                    items = roleTemplateResult.Items.Cast<BaseSelectionModel>().ToList();
                    break;
                case PaginatedSelectionType.ManagerScheduleSitePositionSelection:

                    var sitePositionResult = DependencyService.Get<ISitePositionService>();
                    var sitePosition = _referenceObject as SitePosition;
                    // Passes the previous last item's id and name plus the page size; the first
                    // call sends 0 and an empty name.
                    var sitePositions = await sitePositionResult.GetSitePositions(_key1.Value, SearchText, sitePosition?.SitePositionId ?? 0,
                                                                                              sitePosition?.Name ?? string.Empty, GalbeRio.Common.Constants.PAGINATION_PAGE_SIZE);
                    // On a null result, items stays empty and the reference and next-page flag
                    // keep their earlier values.
                    if (sitePositions != null)
                    {
                        _referenceObject = sitePositions.LastOrDefault();
                        // A page shorter than PAGINATION_PAGE_SIZE stops further loading.
                        _hasNextPage = sitePositions.Count == GalbeRio.Common.Constants.PAGINATION_PAGE_SIZE;
                        items = sitePositions.Cast<BaseSelectionModel>().ToList();
                    }


                    break;
                case PaginatedSelectionType.ManagedSites:

                    // Parses the stored role string into RoleType.
                    var currentRole = (RoleType)Extensions.ToEnum<RoleType>(UserDefaultsManager.CurrentUserRole);
                    var positionService = DependencyService.Get<IPositionService>();
                    var position = _referenceObject as Position;
                    var companyId = UserDefaultsManager.CurrentUserCompanyId;
                    var employeeId = UserDefaultsManager.CurrentUserEmployeeId;
                    // True only when the role is neither SiteManager nor EmployeeManager and the
                    // cached claim's CanViewAllSite is false.
                    bool hasCompanyWideAccess = currentRole != RoleType.SiteManager && currentRole != RoleType.EmployeeManager && !CachedData.Instance.EmployeeClaim.CanViewAllSite;
                    int? groupId = _key1;

                    // No page size is sent, yet _hasNextPage below still compares against
                    // PAGINATION_PAGE_SIZE.
                    var managedPosition = await positionService.GetManagedPositions(companyId, employeeId, hasCompanyWideAccess, groupId, position?.PositionID ?? 0, position?.PositionName, SearchText);
                    if (managedPosition != null)
                    {
                        _referenceObject = managedPosition.LastOrDefault();
                        _hasNextPage = managedPosition.Count == GalbeRio.Common.Constants.PAGINATION_PAGE_SIZE;
                        items = managedPosition.Cast<BaseSelectionModel>().ToList();
                    }

                    break;
                case PaginatedSelectionType.ManagedCustomerList:

                    var locationService = DependencyService.Get<ILocationsService>();
                    var location = _referenceObject as Common.Models.Location;
                    // The first call sends LocationId 0 and a null name.
                    var managedLocation = await locationService.GetManagedLocation(UserDefaultsManager.CurrentUserCompanyId, UserDefaultsManager.CurrentUserEmployeeId,
                                                                                   location?.LocationId ?? 0, location?.LocationName, SearchText);
                    if (managedLocation != null)
                    {
                        _referenceObject = managedLocation.LastOrDefault();
                        _hasNextPage = managedLocation.Count == GalbeRio.Common.Constants.PAGINATION_PAGE_SIZE;
                        items = managedLocation.Cast<BaseSelectionModel>().ToList();
                    }

                    break;
                case PaginatedSelectionType.Employees:

                    var employeeService = DependencyService.Get<IEmployeeService>();
                    var employee = _referenceObject as EmployeeModel;
                    // EmployeeID and FirstName stay null on the first page; afterwards they come
                    // from the last employee received.
                    var employees = await employeeService.Employees(UserDefaultsManager.CurrentUserCompanyId, employee?.EmployeeID, employee?.FirstName, SearchText);

                    if (employees != null)
                    {
                        _referenceObject = employees.LastOrDefault();
                        _hasNextPage = employees.Count == GalbeRio.Common.Constants.PAGINATION_PAGE_SIZE;
                        items = employees.Cast<BaseSelectionModel>().ToList();
                    }
                    break;
                case PaginatedSelectionType.IncidentReportTemplates:
                    var incidentReportService = DependencyService.Get<IIncidentReportFormService>();
                    var template = _referenceObject as ComplianceTemplate;
                    // The template id and form name of the last template received serve as the
                    // continuation point.
                    var templates = await incidentReportService.GetTemplates(UserDefaultsManager.CurrentUserCompanyId, template?.ComplianceFormTemplateID,
                                                                             template?.FormName, SearchText);

                    if (templates != null)
                    {
                        _referenceObject = templates.LastOrDefault();
                        _hasNextPage = templates.Count == GalbeRio.Common.Constants.PAGINATION_PAGE_SIZE;
                        items = templates.Cast<BaseSelectionModel>().ToList();
                    }

                    break;
                case PaginatedSelectionType.PatrolSites:
                    var patrolSiteService = DependencyService.Get<IPatrolSiteService>();
                    var patrolSite = _referenceObject as PatrolSite;
                    // The first call sends Id 0 and an empty name.
                    var patrolSites = await patrolSiteService.GetPatrolSites(SearchText, UserDefaultsManager.CurrentUserCompanyId,
                                                                             patrolSite?.Id ?? 0, patrolSite?.Name ?? string.Empty, GalbeRio.Common.Constants.PAGINATION_PAGE_SIZE);

                    if (patrolSites != null)
                    {
                        _referenceObject = patrolSites.LastOrDefault();
                        _hasNextPage = patrolSites.Count == GalbeRio.Common.Constants.PAGINATION_PAGE_SIZE;
                        items = patrolSites.Cast<BaseSelectionModel>().ToList();
                    }

                    break;
            }

            // Callers append whatever is returned, so an empty list adds nothing to the view.
            return items;

        }
    }
}
