/*
 * Site location checkpoint that maps the base Id and Name onto SiteLocationID and LocationName, so
 * each pair of names reads and writes the same storage. It adds coordinates, a distance threshold,
 * NFC detail and active and overwrite flags. It also offers a copy constructor.
 */
using Newtonsoft.Json;
using GalbeRio.Common.Models.NFC;
using GalbeRio.Common.Models.TimeClock;

namespace GalbeRio.Common.Models
{
    public class SiteLocation : BaseCheckpoint
    {
        public override int Id { get { return SiteLocationID; } set { SiteLocationID = value; } }
        public override string Name { get { return LocationName; } set { LocationName = value; } }
        public int SiteLocationID { get; set; }
        public int SiteID { get; set; }
        public string LocationName { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int? MaxDistanceThreshold { get; set; }
        public NFCDetail NFCDetail { get; set; }

        public bool IsOverwriteApproved { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// Serialized under the JSON name EmployeeId, so the created-by ID travels in that field.
        /// </summary>
        [JsonProperty(PropertyName = "EmployeeId")]
        public int CreatedById { get; set; }

        /// <summary>
        /// Left out of JSON and rebuilt from Latitude and Longitude on each read.
        /// </summary>
        [JsonIgnore]
        public Coordinates Coordinates
        {
            get
            {
                // Both values being zero counts as no position, so a location at exactly 0,0 also
                // yields null.
                if (Latitude == 0 && Longitude == 0)
                {
                    return null;
                }
                return new Coordinates()
                {
                    Latitude = Latitude,
                    Longitude = Longitude,
                };
            }
        }

        public SiteLocation()
        {
        }

        /// <summary>
        /// Copies the listed fields one by one from the source; passing null throws a
        /// NullReferenceException.
        /// </summary>
        public SiteLocation(SiteLocation siteLocation)
        {
            SiteLocationID = siteLocation.SiteLocationID;
            SiteID = siteLocation.SiteID;
            LocationName = siteLocation.LocationName;
            Latitude = siteLocation.Latitude;
            Longitude = siteLocation.Longitude;
            MaxDistanceThreshold = siteLocation.MaxDistanceThreshold;
            CheckpointMode = siteLocation.CheckpointMode;
            NFCDetail = siteLocation.NFCDetail;
            IsOverwriteApproved = siteLocation.IsOverwriteApproved;
            IsActive = siteLocation.IsActive;
        }
    }
}
