namespace GalbeRio.ViewModels.ManagerSchedule
{
    /// <summary>
    /// What to do with a published shift, and which channels tell the staff about it.
    /// </summary>
    public class ManagerUpdatePublishedShiftResult
    {
        public ManagerUpdatePublishedShiftType Type { get; set; }
        public bool HasEmailNotification { get; set; }
        public bool HasMobileNotification { get; set; }
        public bool HasSMSNotification { get; set; }
    }
}
