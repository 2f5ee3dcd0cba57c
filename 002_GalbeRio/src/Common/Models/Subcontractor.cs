/*
 * Subcontractor with a name, abbreviation, optional company ID, active and linked flags, an
 * optional customer sharing ID and its master security licenses.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
    public class Subcontractor
    {
        public int SubcontractorID { get; set; }
        public string SubcontractorName { get; set; }
        public string SubcontractorAbbreviation { get; set; }
        public int? CompanyID { get; set; }
        public bool IsActive { get; set; }
        public bool IsLinked { get; set; }
        public int? CustomerSubcontractorSharingID { get; set; }
        public List<Common.Models.MasterSecurityLicense> MasterSecurityLicenses { get; set; }
    }
}
