namespace GalbeRio.ViewModels.ManagerSchedule
{
    /// <summary>
    /// Request type.
    /// </summary>
    public enum RequestType
    {
        /// <summary>
        /// This shares the name RequestType with the enums in ViewModels and OfferedShifts, so
        /// qualify it when several are in scope.
        /// </summary>
        GetInitialDetails,
		Add,
		Update,
		Delete
    }
}
