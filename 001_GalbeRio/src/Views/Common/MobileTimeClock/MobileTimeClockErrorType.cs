namespace GalbeRio.Views.Common.MobileTimeClock
{
	/// <summary>
	/// Mobile time clock error type.
	/// </summary>
	public enum MobileTimeClockErrorType
	{
		/// <summary>
		/// DistanceNotInRange is 0, so an unset error value reads as a range error.
		/// </summary>
		DistanceNotInRange,
        UnscheduledDistanceNotInRange,
        GPSNotEnabled
	}
}
