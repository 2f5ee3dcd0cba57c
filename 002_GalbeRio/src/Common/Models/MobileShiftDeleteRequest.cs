/*
 * Names a scheduled shift to delete, which notice channels to use, and a reject reason.
 */
namespace GalbeRio.Common.Models
{
    public class MobileShiftDeleteRequest
    {
        public int ScheduleShiftId { get; set; }
        public bool IsEmail { get; set; }
        public bool IsNotification { get; set; }
        public bool IsSMS { get; set; }
        public string RejectReason { get; set; }
    }
}
