/*
 * A position within a site, with an optional compliance role template and two reference numbers;
 * selection lists show its Name.
 */
using GalbeRio.Common.Models;

namespace GalbeRio.Client.Models
{
    public class SitePosition : BaseSelectionModel
    {
        public override string SelectionListDisplayText => Name;
        public int SitePositionId { get; set; }
        public string Name { get; set; }
        public int SiteId { get; set; }
        public int? ComplianceRoleTemplateId { get; set; }
        public string ComplianceRoleTemplateName { get; set; }
        public string ReferenceNumber1 { get; set; }
        public string ReferenceNumber2 { get; set; }
    }
}
