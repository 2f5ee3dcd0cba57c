/*
 * Nine request states numbered 0 to 8; None is 0, so an unset value means None.
 */
namespace GalbeRio.Views.Common.MobileTimeClockv2.ViewModel
{
    /// <summary>
    /// Mobile time clock request type.
    /// </summary>
    public enum MobileTimeClockRequestType
    {
        None,
        ValidatingData,
        GettingUserLocationPermission,
        GettingUserLocation,
        GettingSiteInformation,
        ClockIn,
        ClockOut,
        StartBreak,
        EndBreak
    }
}
