/*
 * Sends several patrol site location checkpoints to be saved together, along with company and
 * employee ids.
 */
using System.Collections.Generic;
using GalbeRio.Client.Models.PatrolSites;

namespace GalbeRio.Common.Models.NFC
{
    public class PatrolSiteLocationCheckpointSaveRequest
    {
        public List<PatrolSiteLocationCheckpoint> PatrolSiteLocationCheckpoints { get; set; }

        public int CompanyId { get; set; }

        public int EmployeeId { get; set; }
    }
}
