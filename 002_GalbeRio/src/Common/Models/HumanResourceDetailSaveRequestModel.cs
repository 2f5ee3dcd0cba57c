/*
 * Bundles one employee's details for a save request: employee and person IDs, a contact name and
 * number, an Address and free-text HR notes.
 */
namespace GalbeRio.Common.Models
{
    public class HumanResourceDetailSaveRequestModel
    {
        /// <summary>
        /// Copies each argument unchanged and checks none of them, so a null address or notes is
        /// stored as null.
        /// </summary>
        public HumanResourceDetailSaveRequestModel(int employeeId, int personId, string contactName, string contactNumber, Address address, string hrNotes)
        {
            EmployeeId = employeeId;
            PersonId = personId;
            ContactName = contactName;
            ContactNumber = contactNumber;
            Address = address;
            HRNotes = hrNotes;
        }

        public int EmployeeId { get; set; }
        public int PersonId { get; set; }
        public string ContactName { get; set; }
        public string ContactNumber { get; set; }
        public Address Address { get; set; }
        public string HRNotes { get; set; }
    }
}
