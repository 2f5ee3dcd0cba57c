/*
 * Holds only a site location id.
 */
namespace GalbeRio.Common.Models.NFC
{
    public class NFCPublishDetail
    {
        public int SiteLocationId { get; set; }
    }
}
