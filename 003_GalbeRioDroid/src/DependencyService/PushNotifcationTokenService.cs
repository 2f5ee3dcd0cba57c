/*
 * Builds the push-notification registration details for this device. It returns null when Google
 * Play Services is not available. Otherwise it fetches the Firebase messaging token and combines
 * it with values from AndroidDeviceController. Those values are the device ID, the build type and
 * the platform name.
 */
using System;
using System.Threading.Tasks;
using Android.Gms.Common;
using Android.Gms.Extensions;
using Firebase.Messaging;
using Java.Lang;
using GalbeRio.Common.Interfaces;
using GalbeRio.Common.Models;
using GalbeRio.Droid.Controllers;
using GalbeRio.Interfaces;

namespace GalbeRio.Droid.DependencyService
{
    public class PushNotifcationTokenService : IPushNotifcationTokenService
    {
        public async Task<DeviceRegistrationModel> GetPushNotificationDetails()
        {
            if (!IsPlayServicesAvailable())
                return null;

            var token = await FirebaseMessaging.Instance.GetToken().AsAsync<Java.Lang.String>();
            var deviceController = AndroidDeviceController.Instance;

            // The same token fills both Handle and PnsHandle. The hub type is "AdHoc" for ad hoc
            // builds and "Development" otherwise.
            var registrationDetails = new DeviceRegistrationModel
                                      {
                                          Authorization = $"username:{deviceController.GetDeviceId()}",
                                          Handle = token.ToString(),
                                          NotificationHubType = deviceController.IsAdHocBuild ? "AdHoc" : "Development",
                                          Platform = deviceController.NotificationHubPlatformName,
                                          PnsHandle = token.ToString()
                                      };
            return registrationDetails;
        }

        public bool IsPlayServicesAvailable()
        {
            var resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(MainActivity.CurrentActivity);
            if (resultCode == ConnectionResult.Success)
                return true;

            // The result of this check does not change the outcome; any code other than Success
            // returns false.
            GoogleApiAvailability.Instance.IsUserResolvableError(resultCode);
            return false;
        }
    }
}
