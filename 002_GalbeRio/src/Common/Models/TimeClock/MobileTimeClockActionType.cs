/*
 * Actions a mobile time clock records, from clock-in through a forced clock-out.
 */
namespace GalbeRio.Common.Models.TimeClock
{
    public enum MobileTimeClockActionType
    {
        ClockIn = 1,
        StartBreak = 2,
        EndBreak = 3,
        ClockOut = 4,
        ForceClockOut = 5
    }
}
