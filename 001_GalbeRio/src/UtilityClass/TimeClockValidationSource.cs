namespace GalbeRio.UtilityClass
{
	/// <summary>
    /// Time clock validation source.
    /// </summary>
    public enum TimeClockValidationSource
    {
        /// <summary>
        /// Scheduled is 0, so it is the source when none is set.
        /// </summary>
        Scheduled,
        Unscheduled
    }
}
