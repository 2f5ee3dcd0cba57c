/*
 * Record of one NFC tag at a site location: serial number, status, company, creator, and whether
 * it has been tagged. The modified fields are nullable, so a record that was never modified has no
 * values there.
 */
using System;
namespace GalbeRio.Common.Models.NFC
{
    public class NFCDetail
    {
        public int ID { get; set; }

        public int SiteLocationID { get; set; }
        
        public string SerialNumber { get; set; }

        public NFCStatus NFCStatus { get; set; }

        public int CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        public int CompanyId { get; set; }

        public DateTime? ModifiedDate { get; set; }

        public int? ModifiedBy { get; set; }

        public bool HasTaggedNFC { get; set; }
    }
}
