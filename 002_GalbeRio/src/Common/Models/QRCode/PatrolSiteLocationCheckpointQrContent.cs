/*
 * Holds only a patrol site location checkpoint id.
 */
namespace GalbeRio.Common.Models.QRCode
{
    public class PatrolSiteLocationCheckpointQrContent
    {
        public int PatrolSiteLocationCheckpointId { get; set; }
    }
}
