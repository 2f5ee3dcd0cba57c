/*
 * Subcontractor is zero, so an unset value reads as Subcontractor.
 */
namespace GalbeRio.Common.Models
{
    public enum ShiftEmployeeOrSubcontractorType
    {
        Subcontractor,
        Employee
    }
}
