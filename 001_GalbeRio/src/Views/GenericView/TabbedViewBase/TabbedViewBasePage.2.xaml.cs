namespace GalbeRio.Views.GenericView.TabbedViewBase
{
	/// <summary>
	/// Tab type.
	/// </summary>
	public enum TabTypeEnum
	{
		/// <summary>
		/// The values run 0 to 7, and TimeSheet is the default for an unset tab.
		/// </summary>
		TimeSheet,
		PolicyDocument,
        IncidentReport,
        IncidentReportCustomer,
        SiteAndPatrolSiteList,
        StaffPatrols,
        WadgeAdvancement,
        SelfEmployedInvoice
	}
 }
