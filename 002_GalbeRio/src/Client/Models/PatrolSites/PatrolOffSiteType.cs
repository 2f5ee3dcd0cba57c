/*
 * Enumerates patrol off-site outcomes, from None at zero through GPS and location-service failures
 * to FinishOnSite at ten.
 */
namespace GalbeRio.Client.Models.PatrolSites
{
    public enum PatrolOffSiteType
    {
        None,
        FinishedOnSiteOutOfRange,
        GpsTimeStampOutdated,
        ErrorAccuracyTooHigh,
        NoLatLongReading,
        MobileClockOut,
        ImOffSite,
        GpsWeakReceptionOffSite,
        GpsNoReceptionOffSite,
        LocationServiceOffline,
        FinishOnSite
    }
}
