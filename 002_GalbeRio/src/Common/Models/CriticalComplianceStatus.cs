/*
 * Reports whether a valid license is held, alongside a staff role string.
 */
namespace GalbeRio.Common.Models
{
    public class CriticalComplianceStatus
    {
        public bool HasValidLicense { get; set; }
        public string StaffRole { get; set; }
    }
}
