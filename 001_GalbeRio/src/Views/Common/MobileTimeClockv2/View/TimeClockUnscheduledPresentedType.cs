namespace GalbeRio.Views.Common.MobileTimeClockv2.View
{
    /// <summary>
    /// Time clock unschedule presented type.
    /// </summary>
    public enum TimeClockUnscheduledPresentedType
    {
        /// <summary>
        /// The push.
        /// </summary>
        Push,

        /// <summary>
        /// The modal.
        /// </summary>
        Modal
    }
}
