/*
 * One scan at a site location: scanner, site and location ids, comments, argument text, device and
 * creation times, user coordinates with their timestamp, and site coordinates. IsWithinRange is
 * nullable, so an unknown range stays distinct from false.
 */
using System;
namespace GalbeRio.Common.Models.QRCode
{
    public class Checkpoint
    {
        public int ID { get; set; }

        public int ScannedBy { get; set; }

        public int SiteID { get; set; }

        public int SiteLocationID { get; set; }

        public string Comments { get; set; }

        public string Arguments { get; set; }

        public DateTime DeviceTime { get; set; }

        public DateTime DateCreated { get; set; }

        public string UserCoordinates { get; set; }
        
        public DateTime UserCoordinatesTimeStamp { get; set; }

        public string SiteCoordinates { get; set; }
        
        public bool? IsWithinRange { get; set; }
    }
}
