/*
 * NFC tag record for patrols. Unlike NFCDetail, its status is a bool and its modified fields are
 * not nullable, so they read 0 and DateTime.MinValue when unset.
 */
using System;
namespace GalbeRio.Common.Models.NFC
{
    public class PatrolNfcDetail
    {
        public int Id { get; set; }
        
        public string SerialNumber { get; set; }

        public bool NfcStatus { get; set; }

        public bool HasTaggedNFC { get; set; }

        public int CreatedById { get; set; }

        public int ModifiedById { get; set; }

        public DateTime CreatedDateTime { get; set; }

        public DateTime ModifiedDateTime { get; set; }
    }
}
