/*
 * A checkpoint at a patrol site that overrides Id and Name from BaseCheckpoint. It carries a
 * checkpoint mode, an optional NFC detail id, a serial number, an optional position with a maximum
 * distance threshold, and an active flag. The Coordinates property builds a Coordinates object
 * from the stored latitude and longitude and is left out of JSON.
 */
using Newtonsoft.Json;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.TimeClock;

namespace GalbeRio.Client.Models.PatrolSites
{
    public class PatrolSiteLocationCheckpoint : BaseCheckpoint
    {
        public override int Id { get; set; }
        public int PatrolSiteId { get; set; }
        public override string Name { get; set; }
        public string CheckpointMode { get; set; }
        public int? PatrolNfcDetailId { get; set; }
        public string SerialNumber { get; set; }
        public int UserId { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public int? MaxDistanceThreshold { get; set; }
        public bool IsActive { get; set; }
        public int CompanyId { get; set; }

        public bool IsOverWriteApproved { get; set; }

        //Property to get Coordinates from Latitude and Longitude
        [JsonIgnore]
        public Coordinates Coordinates
        {
            get
            {
                // A 0/0 pair or a null latitude and longitude returns null; each null part
                // counts as 0 here.
                if ((Latitude ?? 0) == 0 && (Longitude ?? 0) == 0)
                    return null;
                // A single set part is enough to build coordinates, with the missing part filled
                // in as 0; for example, latitude 12.5 with a null longitude gives (12.5, 0).
                return new Coordinates
                {
                    Latitude = Latitude == null ? 0 : Latitude.Value,
                    Longitude = Longitude == null ? 0 : Longitude.Value
                };
            }
        }
    }
}
