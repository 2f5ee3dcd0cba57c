/*
 * A named code with an optional note attached to a patrol site, together with who created it, who
 * last modified it and when.
 */
using System;

namespace GalbeRio.Client.Models.PatrolSites
{
    public class PatrolSiteCode
    {
        public int Id { get; set; }
        public int PatrolSiteId { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string Note { get; set; }

        public int CreatedById { get; set; }
        public int ModifiedById { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public DateTime ModifiedDateTime { get; set; }
    }
}
