/*
 * One staff offer to an employee, with nullable approval and acceptance flags in which null
 * differs from false.
 */
namespace GalbeRio.Common.Models
{
    public class ShiftStaffOrder
    {
        public int ScheduleShiftStaffOfferID { get; set; }
        public int EmployeeID { get; set; }
        public bool? IsApproved { get; set; }
        public bool? IsOfferAccepted { get; set; }
    }
}
