/*
 * Site sharing settings for one subcontractor: per-site sharing entries plus a list of site IDs.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
    public class SetSiteSharingParam
    {
        public List<SharedSites> SharedSites { get; set; }
        public List<int> SiteIds { get; set; }
        public int SubcontractorID { get; set; }
    }
}
