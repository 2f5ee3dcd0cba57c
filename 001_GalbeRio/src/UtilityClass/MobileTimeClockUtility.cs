/*
 * Decides from a device's GPS fix whether a time clock punch happens at its shift site, sorts
 * unusable fixes into TimeClockOffSiteType codes, compares the device clock with the site's local
 * time, and reports failures to App Center Crashes. The distance checks build a site position
 * through GeolocatorManager and measure the device's distance to it against the site's
 * MobileTimeClockMaxDistance. The clock-out check does not measure distance itself; the caller
 * passes in a range result, such as one from IsDistanceWithinTheRange. No state is held between
 * calls; every threshold is a constant below.
 */
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;
using Position = Plugin.Geolocator.Abstractions.Position;
using System;
using System.Collections.Generic;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.Exceptions;

namespace GalbeRio.UtilityClass
{
    public static class MobileTimeClockUtility
    {
        private const int GPS_DISTANCE_ALLOWANCE = 50; // 50 meters for a radius of a shift position
        /// <summary>
        /// Largest Accuracy value still accepted; the checks use &gt;, so a reading of exactly 150
        /// passes and 151 gives ErrorAccuracyTooHigh.
        /// </summary>
        private const int ERROR_ACCURACY_OFF_SITE_LIMIT = 150;
        /// <summary>
        /// Oldest allowed fix age in minutes; a fix stamped 4 minutes ago is outdated, one stamped
        /// 3 minutes ago is not.
        /// </summary>
        private const int GPS_TIME_DIFFERENCE_MINUTE_LIMIT = 3;
        /// <summary>
        /// Smallest near-site radius used by GetTimeClockOffSiteType, and also the size a site's
        /// own max distance must reach to replace it.
        /// </summary>
        private const int MINIMUM_DISTANCE_LIMIT = 2000;
        private const int DISTANCE_LIMIT_ALLOWANCE = 1000;
        /// <summary>
        /// Largest gap in minutes between site local time and the device clock before the device
        /// time counts as tampered.
        /// </summary>
        private const int SITE_DEVICE_TIME_DIFFERENCE_MINUTE_LIMIT = 5;

        /// <summary>
        /// True only when the site has a max distance and the device lies within it plus
        /// GPS_DISTANCE_ALLOWANCE, so a max of 100 accepts up to 150. A site with no max distance
        /// always gives false.
        /// </summary>
        public static bool IsDistanceWithinTheRange(PositionModel position, Position devicePosition)
        {
            try
            {
                var geolocatorManager = new GeolocatorManager();
                // ConstructPosition takes longitude first, then latitude.
                var shiftPosition = GeolocatorManager.ConstructPosition(position.Longitude, position.Latitude);
                var positionDistance = geolocatorManager.GetDistance(devicePosition, shiftPosition);

                return position.MobileTimeClockMaxDistance.HasValue && positionDistance <= position.MobileTimeClockMaxDistance.Value + GPS_DISTANCE_ALLOWANCE;
            }
            catch (PositionNullException exception)
            {
                var analyticsDictionary = new Dictionary<string, string>
                {
                    {Constants.ANALYTICS_METHOD_KEY, "MobileTimeClockUtility.IsDistanceWithinTheRange.Catch(PositionNullException)"}
                };
                Crashes.TrackError(exception, analyticsDictionary);
                // A missing position is logged and rethrown so the caller must handle it; any
                // other exception is logged and treated as out of range.
                throw;
            }
            catch (Exception exception)
            {
                var analyticsDictionary = new Dictionary<string, string>
                {
                    {Constants.ANALYTICS_METHOD_KEY, "MobileTimeClockUtility.IsDistanceWithinTheRange.Catch(Exception)"}
                };
                Crashes.TrackError(exception, analyticsDictionary);
                return false;
            }
        }

        /// <summary>
        /// The accuracy and timestamp checks only run when the device is near the site. A fix far
        /// from the site returns None, since a bad fix cannot explain that distance.
        /// </summary>
        public static TimeClockOffSiteType GetTimeClockOffSiteType(PositionModel site, Position devicePosition)
        {
            // A zero in either coordinate is reported before any distance is computed.
            if (devicePosition.Latitude == 0 || devicePosition.Longitude == 0)
                return TimeClockOffSiteType.NoLatLongReading;

            var geolocatorManager = new GeolocatorManager();
            var sitePosition = GeolocatorManager.ConstructPosition(site.Longitude, site.Latitude);
            var siteDistance = geolocatorManager.GetDistance(devicePosition, sitePosition);

            // A max distance of null or 1500 leaves the limit at 2000; a max of 2500 raises it to
            // 3500.
            var distanceLimit = MINIMUM_DISTANCE_LIMIT;
            if(site.MobileTimeClockMaxDistance != null && site.MobileTimeClockMaxDistance >= MINIMUM_DISTANCE_LIMIT)
            {
                distanceLimit = (int)site.MobileTimeClockMaxDistance + DISTANCE_LIMIT_ALLOWANCE;
            }

            if (siteDistance >= distanceLimit)
                return TimeClockOffSiteType.None;
            if (devicePosition.Accuracy > ERROR_ACCURACY_OFF_SITE_LIMIT)
                return TimeClockOffSiteType.ErrorAccuracyTooHigh;
            // The age is measured against device local time; a timestamp in the future gives a
            // negative age and passes.
            if ((DateTime.Now - devicePosition.Timestamp.LocalDateTime).TotalMinutes > GPS_TIME_DIFFERENCE_MINUTE_LIMIT)
                return TimeClockOffSiteType.GPSTimeStampOutdated;
            return TimeClockOffSiteType.None;
        }

        /// <summary>
        /// Unlike the clock-in check, accuracy is tested before missing coordinates. The caller's
        /// range flag decides between None and ClockOutOfRange only after the fix has passed all
        /// three checks.
        /// </summary>
        public static TimeClockOffSiteType GetTimeClockOutOffSiteType(Position devicePosition, bool isPositionWithinRange)
        {
            if (devicePosition.Accuracy > ERROR_ACCURACY_OFF_SITE_LIMIT)
                return TimeClockOffSiteType.ErrorAccuracyTooHigh;
            if (devicePosition.Latitude == 0 || devicePosition.Longitude == 0)
                return TimeClockOffSiteType.NoLatLongReading;
            if ((DateTime.Now - devicePosition.Timestamp.LocalDateTime).TotalMinutes > GPS_TIME_DIFFERENCE_MINUTE_LIMIT)
                return TimeClockOffSiteType.GPSTimeStampOutdated;
            if (isPositionWithinRange)
                return TimeClockOffSiteType.None;
            return TimeClockOffSiteType.ClockOutOfRange;
        }

        public static string GetForceClockOutAlertViewMessage(EmployeeScheduleShift forceClockOutScheduleShift)
        {
            // A shift without a schedule must have a TimeSheetEntry, since its start time is read
            // instead.
            var shiftWasScheduled = forceClockOutScheduleShift.EmployeeSchedule != null;

            var shiftTime = shiftWasScheduled
                ? forceClockOutScheduleShift.EmployeeSchedule.EndTime
                : forceClockOutScheduleShift.TimeSheetEntry.StartTime;

            var shiftTimeFormatted = shiftTime.ToString(Constants.DEFAULT_DAY_MONTH_YEAR_TIME_FORMAT);
            var shiftWithEndTimeText = shiftWasScheduled ? "finished" : "started";
            return $"Your scheduled shift {shiftWithEndTimeText} at {shiftTimeFormatted}, are you still working or do you want to clock out?";
        }

        public static double SiteTimeDifference(DateTime siteLocalTime)
        {
            // Absolute value, so a site clock 7 minutes ahead of or behind the device both give 7.
            var siteAndDeviceTimeDifference = siteLocalTime.Subtract(DateTime.Now.ToLocalTime());
            return Math.Abs(siteAndDeviceTimeDifference.TotalMinutes);
        }

        public static bool IsDeviceTimeTampered(DateTime siteLocalTime)
        {
            // 7 minutes apart returns true; exactly 5 returns false.
            return (SiteTimeDifference(siteLocalTime) > SITE_DEVICE_TIME_DIFFERENCE_MINUTE_LIMIT);
        }

        /// <summary>
        /// Builds properties that compare site and device clocks. site.LocalTime must have a value,
        /// or reading .Value throws.
        /// </summary>
        public static Dictionary<string, string> GenerateDeviceTamperedArguments(PositionModel site)
        {
            var timeZone = new DateTimeOffset(DateTime.Now);
            TimeSpan offset = timeZone.Offset;

            return new Dictionary<string, string>
            {
                {"TimeDiffInMins", SiteTimeDifference(site.LocalTime.Value).ToString()},
                {"SiteLocalTime", site.LocalTime.ToString()},
                {"SiteUniversalTime", site.LocalTime.Value.ToUniversalTime().ToString()},
                {"DeviceTimeZoneOffset", offset.ToString()},
                {"LocalTime", DateTime.Now.ToLocalTime().ToString()},
                {"UniversalTime", DateTime.Now.ToUniversalTime().ToString()}
            };
        }

        public static void TrackError(Exception ex, PositionModel scheduleShiftPosition, EmployeeScheduleShift employeeScheduleShift, string methodName)
        {
            var analyticsDictionary = new Dictionary<string, string>
            {
                {Constants.ANALYTICS_METHOD_KEY, methodName}
            };
            // Both objects are serialized to JSON text attachments so the report carries the shift
            // context alongside the method name.
            var attachments = new[]
            {
                ErrorAttachmentLog.AttachmentWithText(JsonConvert.SerializeObject(scheduleShiftPosition), "ScheduleShiftPosition.txt"),
                ErrorAttachmentLog.AttachmentWithText(JsonConvert.SerializeObject(employeeScheduleShift), "EmployeeScheduleShift.txt")
            };
            Crashes.TrackError(ex, analyticsDictionary, attachments);
        }
    }
}
