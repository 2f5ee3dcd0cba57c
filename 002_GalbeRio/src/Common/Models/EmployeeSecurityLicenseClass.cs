/*
 * Pairs an ID with one licence class name.
 */
namespace GalbeRio.Common.Models
{
    public class EmployeeSecurityLicenseClass
    {
        public int ID { get; set; }
        public string LicenseClass { get; set; }
    }
}
