using Xamarin.Forms;
using Xamarin.Forms.Extended;
using GalbeRio.Common.Models;
using GalbeRio.CustomViews;
using GalbeRio.CustomNavigationService;
using GalbeRio.Resources;
using GalbeRio.RestService;
using GalbeRio.ViewModel;
using GalbeRio.CustomControls.TableView;
using GalbeRio.Helpers;

namespace GalbeRio.CustomViews.SelectionListView
{
    /// <summary>
    /// Picks which list the paged selection view loads and shows; each member is one data source.
    /// </summary>
    public enum PaginatedSelectionType
    {
        CustomerList,
        ManagerScheduleServiceSelection,
        ManagerScheduleRateSelection,
        ManagerScheduleRoleSelection,
        ManagerScheduleSitePositionSelection,
        ManagedCustomerList,
        ManagedSites,
        Employees,
        IncidentReportTemplates,
        PatrolSites
    }
}
