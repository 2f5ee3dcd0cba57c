/*
 * Pending is zero, so an unset status reads as Pending.
 */
namespace GalbeRio.Common.Models
{
    public enum ShiftConfirmationStatus
    {
        Pending,
        Rejected,
        Confirmed
    }
}
