/*
 * Carries a welfare check notification: its status, title, body, message id and type, the
 * timesheet entry and employee it concerns, and whether it is a follow-up.
 */
namespace GalbeRio.Common.Models.WelfareCheck
{
    public class WelfareCheckNotification
    {
        public WelfareCheckStatusEnum Status { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string MessageId { get; set; }
        public string Type { get; set; }
        public int TimesheetEntryId { get; set; }
        public bool IsFollowUp { get; set; }
        public int EmployeeId { get; set; }
        public int ID { get; set; }
    }
}
