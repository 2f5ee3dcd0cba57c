/*
 * Same as the NFC validation request but without a serial number.
 */
namespace GalbeRio.Common.Models.NFC
{
    public class PatrolSiteValidateQrRequest
    {
        public string ScannedValue { get; set; }

        public int CompanyId { get; set; }

        public int EmployeeId { get; set; }
    }
}
