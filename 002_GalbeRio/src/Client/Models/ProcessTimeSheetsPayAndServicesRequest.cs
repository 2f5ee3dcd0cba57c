/*
 * Carries a company, user and employee together with the time-sheet entry ids sent in one request.
 */
namespace GalbeRio.Client.Models
{
    /// <summary>
    /// Model for ProcessTimeSheetsPayAndServicesRequest API Request
    /// </summary>
    public class ProcessTimeSheetsPayAndServicesRequest
    {
        public int CompanyId { get; set; }

        public int[] TimeSheetEntryIds { get; set; }

        public int UserId { get; set; }

        public int EmployeeId { get; set; }
    }
}
