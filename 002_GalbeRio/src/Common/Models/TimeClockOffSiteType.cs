/*
 * Off-site reasons for a clock action, from None at zero through ForceClockOut at five.
 */
namespace GalbeRio.Common.Models
{
	public enum TimeClockOffSiteType
	{
        None,
        ClockOutOfRange,
        GPSTimeStampOutdated,
        ErrorAccuracyTooHigh,
        NoLatLongReading,
        ForceClockOut
	}
}
