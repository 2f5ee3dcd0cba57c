/*
 * Response flags for approval, overtime lock and showing an overtime warning on publish.
 */
namespace GalbeRio.Common.Models
{
    public class OvertimePublishApprovalResponse
    {
        public bool IsApproved { get; set; }
        public bool EnableOvertimeLock { get; set; }
        public bool ShowOvertimeWarning { get; set; }
    }
}
