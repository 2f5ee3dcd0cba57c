/*
 * An instruction text for a patrol site, the site codes that go with it, and audit fields for
 * creation and modification.
 */
using System;
using System.Collections.Generic;

namespace GalbeRio.Client.Models.PatrolSites
{
    public class PatrolSiteInstruction
    {
        public int PatrolSiteId { get; set; }
        public int PatrolSiteInstructionId { get; set; }
        public string Text { get; set; }
        public List<PatrolSiteCode> PatrolSiteCodes { get; set; }

        public int CreatedById { get; set; }
        public int ModifiedById { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public DateTime ModifiedDateTime { get; set; }
    }
}
