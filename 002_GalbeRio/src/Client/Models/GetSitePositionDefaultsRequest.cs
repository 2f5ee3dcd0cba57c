/*
 * Names the company, site, site position and customer whose position defaults are wanted; the
 * employee id is optional.
 */
namespace GalbeRio.Client.Models
{
    public class GetSitePositionDefaultsRequest
    {
        public int CompanyId { get; set; }
        public int? EmployeeId { get; set; }
        public int SiteId { get; set; }
        public int SitePositionId { get; set; }
        public int CustomerId { get; set; }
    }
}
