/*
 * A saved QR scan at a patrol checkpoint, shaped like PatrolSiteNfcCheckpoint without the tag id,
 * with its own Id and creator and creation time beside the device time.
 */
using System;
namespace GalbeRio.Common.Models.QRCode
{
    public class PatrolSiteQrCheckpointDetail
    {
        public int Id { get; set; }
        
        public int PatrolSiteLocationCheckpointId { get; set; }

        public int EmployeeId { get; set; }

        public int PatrolSiteId { get; set; }

        public string Comments { get; set; }

        public bool IsWithinRange { get; set; }

        public string UserCoordinates { get; set; }

        public string Arguements { get; set; }

        public int CreatedBy { get; set; }

        public DateTime CreatedDateTime { get; set; }

        public DateTime DeviceTime { get; set; }
    }
}
