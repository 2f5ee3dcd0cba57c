/*
 * Carries an employee's reply to a welfare check, tied to a timesheet entry and optionally to a
 * notification id or a follow-up id.
 */
namespace GalbeRio.Common.Models.WelfareCheck
{
    public class WelfareCheckResponse
    {
        public int? WelfareCheckNotificationId { get; set; }
        public int? WelfareCheckFollowUpId { get; set; }
        public int TimesheetEntryId { get; set; }
        public int EmployeeId { get; set; }
        public string ReplyContent { get; set; }
        public string Detail { get; set; }
    }
}
