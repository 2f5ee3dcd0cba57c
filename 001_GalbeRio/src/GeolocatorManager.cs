/*
 * Wraps device location services. Plugin.Geolocator supplies one-shot positions and a stream of
 * position changes, Plugin.Permissions reports the location permission state, and
 * Xamarin.Essentials gives the best-accuracy fix and the mock-provider check. GetPosition and
 * GetLocationAsync each return a Position or null, and GetUserCoordinatesLocationAsync maps the
 * second into UserCoordinates. Live updates pass from CrossGeolocator.PositionChanged through
 * PositionUpdated to GPSPositionChanged, but only between SubscribeToPositionChanged and
 * Disconnect. GetDistance turns two positions into meters with the spherical law of cosines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;
using Xamarin.Essentials;
using GalbeRio.Client.Models;
using GalbeRio.Common;
using GalbeRio.Common.Models.Exceptions;

namespace GalbeRio
{
    public class GeolocatorManager
    {
        /// <summary>
        /// Raised with the new Position for each non-null update the geolocator reports while
        /// subscribed.
        /// </summary>
        public event EventHandler<Position> GPSPositionChanged;

        public GeolocatorManager()
        {
        }

        /// <summary>
        /// Takes longitude first, but Position's constructor takes latitude first, so the arguments
        /// are swapped on the way in and callers must pass (longitude, latitude).
        /// </summary>
        public static Position ConstructPosition(double longitude, double latitude)
        {
            return new Position(latitude, longitude);
        }

        /// <summary>
        /// Decimal overload with the same longitude-first order, converting each coordinate to
        /// double.
        /// </summary>
        public static Position ConstructPosition(decimal longitude, decimal latitude)
        {
            return new Position((double)latitude, (double)longitude);
        }

        public async Task<Position> GetPosition()
        {
            Position position = null;
            try
            {
                var locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = 10d;

                if (position != null)
                    return position;

                // Returns null without requesting a fix when the device has no location provider
                // or location is turned off.
                if (!locator.IsGeolocationAvailable || !locator.IsGeolocationEnabled)
                    return null;

                // Waits up to 20 seconds for a fix, with no cancellation token, and asks the
                // plugin to include heading.
                position = await locator.GetPositionAsync(TimeSpan.FromSeconds(20), null, true);
            }
            catch (Exception)
            {
            }
            // Any exception from the request is swallowed, so callers see null both for
            // "unavailable" and for a failed or timed-out request.
            return position;
        }

        /// <summary>
        /// Each call adds another handler to the shared CrossGeolocator.Current, so every call
        /// needs a matching Disconnect or updates are delivered more than once.
        /// </summary>
        public void SubscribeToPositionChanged()
        {
            CrossGeolocator.Current.PositionChanged += PositionUpdated;
        }

        /// <summary>
        /// Removes one handler added by SubscribeToPositionChanged; subscribers to
        /// GPSPositionChanged stay attached.
        /// </summary>
        public void Disconnect()
        {
            CrossGeolocator.Current.PositionChanged -= PositionUpdated;
        }

        public async Task<PermissionStatus> LocationPermissionStatus()
        {
            return await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
        }

        /// <summary>
        /// True only when location is enabled and available and permission is neither Denied nor
        /// Disabled, so Unknown, Restricted and Granted all count as usable.
        /// </summary>
        public async Task<bool> IsGPSEnabledAsync()
        {
            var locator = CrossGeolocator.Current;
            var locationPermission = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
            return locator.IsGeolocationEnabled && locator.IsGeolocationAvailable && locationPermission != PermissionStatus.Denied && locationPermission != PermissionStatus.Disabled;
        }

        public async Task<bool> IsUsingMockLocation()
        {
            Location myLocation = null;

            try
            {
                // Uses the cached last-known location first and asks for a fresh best-accuracy fix
                // only when none is cached, so the answer may come from an older reading.
                myLocation = await Geolocation.GetLastKnownLocationAsync();
                if (myLocation == null)
                {
                    myLocation = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best));
                }

                // If both lookups return null, reading IsFromMockProvider throws and the catch
                // below reports false.
                return myLocation.IsFromMockProvider;
            }
            catch (Exception e)
            {
                var analyticsProperties = new Dictionary<string, string>
                {
                    { Constants.ANALYTICS_METHOD_KEY, "GeolocatorManager.IsUsingMockLocation.v3" },
                };

                // Sends the exception to App Center with the method tag and attaches the location
                // as JSON ("null" when none was obtained), then treats the location as not mocked.
                Crashes.TrackError(e, analyticsProperties, ErrorAttachmentLog.AttachmentWithText(JsonConvert.SerializeObject(myLocation), "myLocation.txt"));
                return false;
            }
        }

        private void PositionUpdated(object sender, PositionEventArgs e)
        {
            // Drops the update when nothing listens to GPSPositionChanged or the plugin gave no
            // position.
            if (GPSPositionChanged == null)
                return;
            if (e.Position == null)
                return;

            // Passes the plugin's sender through unchanged instead of this manager.
            GPSPositionChanged.Invoke(sender, e.Position);
        }

        /// <summary>
        /// Takes the cosine of the central angle from both latitudes and the longitude difference,
        /// then converts the angle to degrees, to nautical miles (60 per degree), to statute miles
        /// (×1.1515), to kilometers (×1.609344) and to meters. For example, two points on the
        /// equator one degree of longitude apart give 60 × 1.1515 × 1.609344 × 1000 ≈ 111,190 m.
        /// </summary>
        public double GetDistance(Position positionA, Position positionB)
        {
            if (positionA == null || positionB == null)
            {
                // Throws instead of returning a sentinel distance when either position is null.
                throw new PositionNullException("Position A/B is Null");
            }

            double latitude1 = positionA.Latitude;
            double latitude2 = positionB.Latitude;
            double longitude1 = positionA.Longitude;
            double longitude2 = positionB.Longitude;
            double theta = longitude1 - longitude2;
            double distance = Math.Sin(deg2rad(latitude1)) * Math.Sin(deg2rad(latitude2)) + Math.Cos(deg2rad(latitude1)) * Math.Cos(deg2rad(latitude2)) * Math.Cos(deg2rad(theta));
            // Clamps to [-1, 1] because rounding can push the cosine slightly past 1 for identical
            // or very close points, and Math.Acos would then return NaN.
            distance = Math.Max(-1.0, Math.Min(1.0, distance));
            distance = Math.Acos(distance);
            distance = rad2deg(distance);
            distance = distance * 60 * 1.1515;
            distance = distance * 1.609344;
            distance = distance * 1000;
            return distance;
        }

        double deg2rad(double deg)
        {
            return (deg * Math.PI / 180.0);
        }

        double rad2deg(double rad)
        {
            return (rad / Math.PI * 180.0);
        }

        public async Task<Position> GetLocationAsync()
        {
            // Best accuracy with a 15-second timeout; unlike GetPosition, exceptions from this
            // request are not caught and reach the caller.
            var request = new GeolocationRequest(GeolocationAccuracy.Best, TimeSpan.FromSeconds(15));
            var cts = new System.Threading.CancellationTokenSource();
            var location = await Geolocation.GetLocationAsync(request, cts.Token);

            if (location == null)
            {
                return null;
            }

            // Copies the Essentials fix into a Plugin.Geolocator Position; a missing accuracy
            // becomes 0.
            return new Position()
            {
                Accuracy = location.Accuracy.GetValueOrDefault(),
                Latitude = location.Latitude,
                Longitude = location.Longitude,
                Timestamp = location.Timestamp
            };
        }

        /// <summary>
        /// Returns null when no fix was obtained; ErrorAccuracy carries the fix's accuracy, or 0
        /// when the platform gave none.
        /// </summary>
        public async Task<UserCoordinates> GetUserCoordinatesLocationAsync()
        {
            var position = await GetLocationAsync();

            if (position == null)
            {
                return null;
            }

            return new UserCoordinates()
            {
                Latitude = position.Latitude,
                Longitude = position.Longitude,
                ErrorAccuracy = position.Accuracy,
                TimeStamp = position.Timestamp
            };
        }
    }
}
