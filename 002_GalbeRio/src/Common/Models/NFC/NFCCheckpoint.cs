/*
 * Extends the QR Checkpoint with an NFC detail id and a company id, keeping all the scan fields it
 * inherits.
 */
using GalbeRio.Common.Models.QRCode;

namespace GalbeRio.Common.Models.NFC
{
    public class NFCCheckpoint : Checkpoint
    {
        public int NFCDetailID { get; set; }

        public int CompanyId { get; set; }
    }
}
