/*
 * Asks for a scanned NFC value to be validated, with the tag serial number and company and
 * employee ids.
 */
namespace GalbeRio.Common.Models.NFC
{
    public class PatrolSiteValidateNfcRequest
    {
        public string ScannedValue { get; set; }

        public int CompanyId { get; set; }

        public string SerialNumber { get; set; }

        public int EmployeeId { get; set; }
    }
}
