/*
 * Wraps the PatrolSiteLocationCheckpoint matched by an NFC validation.
 */
using GalbeRio.Client.Models.PatrolSites;

namespace GalbeRio.Common.Models.NFC
{
    public class ValidatePatrolSiteLocationNfcResponse
    {
        public PatrolSiteLocationCheckpoint PatrolSiteLocationCheckpointDetail { get; set; }
    }
}
