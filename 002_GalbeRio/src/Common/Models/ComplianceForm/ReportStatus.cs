/*
 * Carries a report's optional approval and customer-visibility flags together with an employee id.
 */
namespace GalbeRio.Common.Models.ComplianceForm
{
    public class ReportStatus
    {
        public bool? IsApproved { get; set; }
        public bool? IsVisibleToCustomer { get; set; }
        public int EmployeeId { get; set; }
    }
}
