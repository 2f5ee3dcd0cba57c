/*
 * Lists the kinds of paginated selection list: customers, managed customers and sites, manager
 * schedule service, rate, role and site position choices, employees, incident report templates and
 * patrol sites.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using GalbeRio.Common.Models;
using GalbeRio.CustomViews;
using GalbeRio.CustomNavigationService;
using GalbeRio.Helpers;

namespace GalbeRio.CustomViews.SelectionListView
{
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
