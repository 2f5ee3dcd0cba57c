/*
 * Scan details: distance from the site location, its maximum distance threshold, NFC record text
 * and a GPS refresh count.
 */
namespace GalbeRio.Common.Models.QRCode
{
    public class CheckpointArguments
    {
        public double DistanceFromSiteLocation { get; set; }

        public int SiteLocationMaxDistanceThreshold { get; set; }
        
        public string NFCRecord { get; set; }
        
        public int GPSRefreshCount { get; set; }
    }
}
