/*
 * Distinguishes fixed leave (value zero) from accrued leave (value one).
 */
namespace GalbeRio.Client.Models.EmployeeLeave
{
    public enum LeaveTypeEnum
    {
        FixedLeave,
        AccruedLeave
    }
}
