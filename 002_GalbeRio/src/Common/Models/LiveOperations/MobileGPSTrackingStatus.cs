/*
 * Live GPS tracking states of a mobile worker around clock-in, clock-out and welfare checks;
 * Unknown is the default 0.
 */
namespace GalbeRio.Common.Models.LiveOperations
{
    public enum MobileGPSTrackingStatus
    {
        Unknown = 0,
        AwaitingClockIn = 1,
        MissedClockIn = 2,
        ClockedIn = 3,
        ClockedInOnSite = 4,
        ClockedOut = 5,
        ClockedOutOffSite = 6,
        CheckingWelfare = 7,
        MissedWelfareCheck = 8
    }
}
