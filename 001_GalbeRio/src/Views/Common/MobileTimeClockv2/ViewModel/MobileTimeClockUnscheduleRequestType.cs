namespace GalbeRio.Views.Common.MobileTimeClockv2.ViewModel
{
    /// <summary>
    /// Time clock unscheduled request type.
    /// </summary>
    public enum MobileTimeClockUnscheduleRequestType
    {
        /// <summary>
        /// GettingDetails is 0. ClockIn here is 1, unlike MobileTimeClockRequestType.ClockIn, which
        /// is 5.
        /// </summary>
        GettingDetails,
        ClockIn
    }
}
