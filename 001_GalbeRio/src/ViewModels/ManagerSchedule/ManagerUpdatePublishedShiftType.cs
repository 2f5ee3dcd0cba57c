namespace GalbeRio.ViewModels.ManagerSchedule
{
	/// <summary>
    /// Manager update published shift type.
    /// </summary>
    public enum ManagerUpdatePublishedShiftType
    {
        /// <summary>
        /// UpdateShift is 0, so a default-initialised value means update, never delete.
        /// </summary>
        UpdateShift,
        DeleteShift
    }
}
