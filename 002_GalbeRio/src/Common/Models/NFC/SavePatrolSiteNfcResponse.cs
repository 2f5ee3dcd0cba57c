/*
 * Wraps the PatrolSiteNfcCheckpoint returned after a save.
 */
namespace GalbeRio.Common.Models.NFC
{
    public class SavePatrolSiteNfcResponse
    {
        public PatrolSiteNfcCheckpoint PatrolSiteNfcCheckpointDetail { get; set; }
    }
}
