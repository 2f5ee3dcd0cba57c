/*
 * Sets the tagged flag of the NFC detail with this Id, together with user, employee and company
 * ids.
 */
namespace GalbeRio.Common.Models.NFC
{
    public class UpdateNfcDetailHasTaggedRequest
    {
        public int Id { get; set; }

        public bool HasTaggedNfc { get; set; }

        public int UserId { get; set; }

        public int EmployeeId { get; set; }

        public int CompanyId { get; set; }
    }
}
