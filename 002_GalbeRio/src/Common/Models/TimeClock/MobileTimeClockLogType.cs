/*
 * Kinds of location or device-time problem logged for a mobile time clock.
 */
namespace GalbeRio.Common.Models.TimeClock
{
    public enum MobileTimeClockLogType
    {
        MockLocation = 1,
        OutOfRange = 2,
        DeviceTimeTampered = 3 
    }

}
