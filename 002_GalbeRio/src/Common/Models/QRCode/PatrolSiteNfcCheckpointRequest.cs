/*
 * Request to save an NFC scan at a patrol checkpoint. It has the same fields as
 * PatrolSiteQRCheckpointRequest plus NfcDetailId. Its IsWithinRange is a plain bool, so it reads
 * false unless set.
 */
using System;
namespace GalbeRio.Common.Models.QRCode
{
    public class PatrolSiteNfcCheckpointRequest
    {
        public int PatrolSiteLocationCheckpointId { get; set; }

        public int EmployeeId { get; set; }

        public int PatrolSiteId { get; set; }

        public string Comments { get; set; }

        public bool IsWithinRange { get; set; }

        public string UserCoordinates { get; set; }

        public string Arguements { get; set; }

        public int UserId { get; set; }

        public DateTime DeviceTime { get; set; }

        public int NfcDetailId { get; set; }

        public int CompanyId { get; set; }
    }
}
