namespace GalbeRio.UtilityClass
{
    /// <summary>
    /// Time clock user validation result code.
    /// </summary>
    public enum TimeClockUserValidationResultCode
    {
        /// <summary>
        /// This enum is separate from TimeClockValidationResultCode, but both start at 0, so their
        /// numbers overlap.
        /// </summary>
        UserValidatesOffSiteClockOut,
        UserValidateUsePublishedEndTimeAsTimeOut,
    }
}
