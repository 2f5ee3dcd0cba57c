/*
 * One recorded NFC scan at a patrol checkpoint: checkpoint, tag, employee and site ids, comments,
 * a range flag, coordinates as text, argument text, and the creation time kept apart from the
 * device's own clock time.
 */
using System;
namespace GalbeRio.Common.Models.NFC
{
    public class PatrolSiteNfcCheckpoint
    {
        public int Id { get; set; }

        public int PatrolSiteLocationCheckpointId { get; set; }

        public int NFCDetailId { get; set; }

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
