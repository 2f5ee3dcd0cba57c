/*
 * Decides whether a device's GPS fix is close enough to a patrol site and, when it is not, which
 * off-site reason applies. IsDistanceWithinTheRange measures the distance with GeolocatorManager.
 * GetImInOffSiteType compares a given distance against a threshold and then checks the quality of
 * the fix, while GetFinishedOnSiteOffSiteType checks only the fix.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using Plugin.Geolocator.Abstractions;
using GalbeRio.Client.Models.PatrolSites;
using GalbeRio.Common;
using GalbeRio.Common.Models.Exceptions;

namespace GalbeRio.UtilityClass
{
    /// <summary>
    /// ResultDistance is 0 when measuring failed for any reason other than a PositionNullException.
    /// </summary>
    public class IsDistanceWithinTheRangeResult
    {
        public bool IsWithinRange { get; set; }

        public decimal ResultDistance { get; set; }
    }

    public static class PatrolActivityUtility
    {
        #region Constants
        private const int GPS_DISTANCE_ALLOWANCE = 50;

        private const int ERROR_ACCURACY_OFF_SITE_LIMIT = 150;

        private const int GPS_TIME_DIFFERENCE_MINUTE_LIMIT = 3;
        #endregion Constants

        public static IsDistanceWithinTheRangeResult IsDistanceWithinTheRange(PatrolSite patrolSite, Position devicePosition)
        {
            try
            {
                GeolocatorManager geoLocatorManager = new GeolocatorManager();
                // Longitude is passed first. A missing latitude or longitude throws from .Value
                // and lands in the general catch.
                var patrolSitePosition = GeolocatorManager.ConstructPosition(patrolSite.Address.Longitude.Value, patrolSite.Address.Latitude.Value);
                double distance = geoLocatorManager.GetDistance(devicePosition, patrolSitePosition);

                // A site without a maximum distance is never within range. For example, a maximum
                // of 100 and a distance of 140 give 140 <= 150, so the fix is within range.
                return new IsDistanceWithinTheRangeResult
                {
                    IsWithinRange = patrolSite.Address.MobileTimeClockMaximumDistance.HasValue && distance <= patrolSite.Address.MobileTimeClockMaximumDistance + GPS_DISTANCE_ALLOWANCE,
                    ResultDistance = (decimal)distance
                };
            }
            catch (PositionNullException ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "PatrolActivityUtility.IsDistanceWithinTheRange.Catch(PositionNullException)" } });
                // This is rethrown, so the caller must handle it; any other failure returns
                // not-in-range with distance 0.
                throw;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "PatrolActivityUtility.IsDistanceWithinTheRange.Catch(Exception)" } });
                return new IsDistanceWithinTheRangeResult { IsWithinRange = false, ResultDistance = 0 };
            }
        }

        public static PatrolOffSiteType? GetImInOffSiteType(Position devicePosition, decimal resultDistance, int? patrolSiteMaxThresholdDistance)
        {
            if (devicePosition.Latitude == 0 || devicePosition.Longitude == 0)
            {
                return PatrolOffSiteType.LocationServiceOffline;
            }

            const int minClockInThreshold = 2000;
            int resultThresholdDistance = minClockInThreshold;

            // Sites with a maximum below 2000 keep the 2000 floor: 1500 gives a threshold of 2000,
            // while 3000 gives 3000 plus Constants.Offsite.MAX_DISTANCE_ALLOWANCE.
            if (patrolSiteMaxThresholdDistance.HasValue && patrolSiteMaxThresholdDistance.Value >= minClockInThreshold)
            {
                resultThresholdDistance = (patrolSiteMaxThresholdDistance + Constants.Offsite.MAX_DISTANCE_ALLOWANCE).Value;
            }

            // A distance this large counts as off site whatever the GPS quality; only closer
            // readings go on to the weak-fix and stale-fix checks.
            if (resultDistance >= resultThresholdDistance)
            {
                return PatrolOffSiteType.ImOffSite;
            }

            if (devicePosition.Accuracy > ERROR_ACCURACY_OFF_SITE_LIMIT)
            {
                return PatrolOffSiteType.GpsWeakReceptionOffSite;
            }

            // The fix time is converted to local time to match DateTime.Now; for example, a fix 5
            // minutes old exceeds the 3-minute limit and reports no reception.
            var dateTimeDifferenceInMinutes = DateTime.Now - devicePosition.Timestamp.LocalDateTime;
            if (dateTimeDifferenceInMinutes.TotalMinutes > GPS_TIME_DIFFERENCE_MINUTE_LIMIT)
            {
                return PatrolOffSiteType.GpsNoReceptionOffSite;
            }

            return PatrolOffSiteType.ImOffSite;
        }

        public static PatrolOffSiteType? GetFinishedOnSiteOffSiteType(Position devicePosition)
        {
            // This method checks accuracy before zero coordinates, the reverse of
            // GetImInOffSiteType, so a weak fix at zero reports weak reception.
            if (devicePosition.Accuracy > ERROR_ACCURACY_OFF_SITE_LIMIT)
            {
                return PatrolOffSiteType.GpsWeakReceptionOffSite;
            }

            if (devicePosition.Latitude == 0 || devicePosition.Longitude == 0)
            {
                return PatrolOffSiteType.LocationServiceOffline;
            }

            var dateTimeDifferenceInMinutes = DateTime.Now - devicePosition.Timestamp.LocalDateTime;
            if (dateTimeDifferenceInMinutes.TotalMinutes > GPS_TIME_DIFFERENCE_MINUTE_LIMIT)
            {
                return PatrolOffSiteType.GpsNoReceptionOffSite;
            }

            return PatrolOffSiteType.FinishOnSite;
        }
    }
}
