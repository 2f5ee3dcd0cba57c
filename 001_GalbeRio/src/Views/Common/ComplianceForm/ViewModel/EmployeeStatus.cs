/*
 * Seven statuses numbered 0 to 6; Unknown is 0, so an unset field reads as Unknown.
 */
namespace GalbeRio.Views.Common.ComplianceForm.ViewModel
{
	/// <summary>
	/// Employee status.
	/// </summary>
	public enum EmployeeStatus
    {
        Unknown,
        TemplateList,
        SiteList,
        Ineligible,
        ClockInRequired,
        Resend,
        DOLTemplate
    }
}
