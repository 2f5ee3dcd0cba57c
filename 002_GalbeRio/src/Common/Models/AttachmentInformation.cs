/*
 * Data holder pairing a file name and URL string with a company ID and an employee ID.
 */
namespace GalbeRio.Common.Models
{
    public class AttachmentInformation
    {
        public string FileName { get; set; }
        public string URLString { get; set; }
        public int CompanyId { get; set; }
        public int EmployeeId { get; set; }
    }
}
