/*
 * Holds the result of one GPS check: a status value and, for the success variants, the position it
 * refers to.
 */
namespace GalbeRio.Helpers
{
    using Plugin.Geolocator.Abstractions;

    public class GPSRefetch
    {
        public GPSStatusEnum GPSStatus { get; set; }

        public Position Position { get; set; }

        public GPSRefetch(GPSStatusEnum gpsStatus, Position position = null)
        {
            this.Position = position;
            this.GPSStatus = gpsStatus;
        }
    }
}
