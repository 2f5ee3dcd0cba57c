/*
 * Holds the default pay group, service and compliance role template for a site position, each as a
 * nullable id with its name.
 */
namespace GalbeRio.Client.Models
{
    public class GetSitePositionDefaultResponse
    {
        public int? PayGroupId { get; set; }
        public string PayGroupName { get; set; }
        public int? ServiceId { get; set; }
        public string ServiceName { get; set; }
        public int? ComplianceRoleTemplateId { get; set; }
        public string ComplianceRoleTemplateName { get; set; }
    }
}
