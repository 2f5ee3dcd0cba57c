/*
 * Decides whether a usable GPS fix is available and uses alert dialogs to drive retries until a
 * fix is accepted or the retries stop. GetGPSLocation calls GetGPSStatus with a retry counter.
 * From the second attempt on, GetGPSStatus first calls GetLocationAsync, which writes a fresh fix
 * into CachedData.Instance.MobilePositionGPS, and then classifies the cached position by whether
 * it exists, how accurate it is and how old it is. The shared cache is the only link between
 * fetching and classifying, so a fetch that returns nothing leaves the previous fix in place.
 */
namespace GalbeRio.Helpers
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Plugin.Geolocator.Abstractions;
    using Xamarin.Essentials;
    using GalbeRio.Common;
    using GalbeRio.Common.DependencyService;

    public class GPSRefetchUtility
    {
        /// <summary>
        /// With counter 0 the cached fix is classified without a new fetch. Once the counter
        /// reaches MAX_REFRESH_COUNTER, this method never returns Failed, and that is what ends the
        /// retry recursion in GetGPSLocation.
        /// </summary>
        public static async Task<GPSRefetch> GetGPSStatus(int refreshCounter)
        {
            var position = CachedData.Instance.MobilePositionGPS;

            if (refreshCounter >= 1)
            {
                await GetLocationAsync();
                position = CachedData.Instance.MobilePositionGPS;
            }

            if (position == null && refreshCounter >= Constants.MAX_REFRESH_COUNTER)
            {
                return new GPSRefetch(GPSStatusEnum.NoGPSRecord);
            }

            if (position == null)
            {
                return new GPSRefetch(GPSStatusEnum.Failed);
            }

            var positionIsExpired = (DateTime.Now - position.Timestamp.LocalDateTime).TotalMinutes > Constants.MAX_GPS_TIME_DIFFERENCE_MINUTE_REFRESH_LIMIT;

            if (position.Accuracy <= Constants.MAX_GPS_ERROR_ACCURACY && !positionIsExpired)
            {
                return new GPSRefetch(GPSStatusEnum.Success, position);
            }

            if (refreshCounter >= Constants.MAX_REFRESH_COUNTER)
            {
                // When a fix is both stale and too inaccurate, the stale status is the one
                // returned.
                return positionIsExpired ? new GPSRefetch(GPSStatusEnum.SuccessWithTimeStampExpired, position) : new GPSRefetch(GPSStatusEnum.SuccessWithHighAccuracyError, position);
            }

            return new GPSRefetch(GPSStatusEnum.Failed);
        }

        public static async Task GetLocationAsync()
        {
            var request = new GeolocationRequest(GeolocationAccuracy.Best, TimeSpan.FromSeconds(15));
            var cancellationTokenSource = new CancellationTokenSource();

            var location = await Geolocation.GetLocationAsync(request, cancellationTokenSource.Token);
            if (location != null)
            {
                // A missing accuracy becomes 0, so such a fix passes the accuracy test in
                // GetGPSStatus whenever the limit is non-negative.
                var position = new Position
                {
                    Accuracy = location.Accuracy.GetValueOrDefault(),
                    Latitude = location.Latitude,
                    Longitude = location.Longitude,
                    Timestamp = location.Timestamp,
                };

                CachedData.Instance.MobilePositionGPS = position;
            }
        }

        /// <summary>
        /// Returns NoGPSRecord after a failure alert, and UserChooseNotToProceed when the user
        /// declines a low-accuracy fix. Otherwise it returns the status from GetGPSStatus, and
        /// Success and SuccessWithTimeStampExpired are passed through with no prompt.
        /// </summary>
        public static async Task<GPSRefetch> GetGPSLocation(IDialogService dialogService, int gpsCounter, string finalMessage, string retryMessage)
        {
            var gpsStatus = await GetGPSStatus(gpsCounter);

            if (gpsStatus.GPSStatus == GPSStatusEnum.NoGPSRecord)
            {
                await dialogService.ShowFailedDisplayAlertView("Unable to find accurate location. Please try again.", false);

                return gpsStatus;
            }
            else if (gpsStatus.GPSStatus == GPSStatusEnum.Failed)
            {
                gpsCounter += 1;

                // retryMessage is a format string whose {0} receives the incremented attempt
                // number, so the first failure shows 1 and the next call fetches a fresh fix.
                await dialogService.ShowDisplayAlertView(
                    "GPS Accuracy Low",
                    string.Format(retryMessage, gpsCounter),
                    Constants.ALERTVIEW_RETRY,
                    false);

                return await GetGPSLocation(dialogService, gpsCounter, finalMessage, retryMessage);
            }
            else if (gpsStatus.GPSStatus == GPSStatusEnum.SuccessWithHighAccuracyError)
            {
                if (await dialogService.ShowDisplayAlertView(
                    "GPS Accuracy Low",
                    finalMessage,
                    Constants.ALERTVIEW_YES,
                    Constants.ALERTVIEW_NO,
                    false))
                {
                    gpsCounter += 1;
                    return gpsStatus;
                }
                else
                {
                    return new GPSRefetch(GPSStatusEnum.UserChooseNotToProceed);
                }
            }

            return gpsStatus;
        }
    }
}
