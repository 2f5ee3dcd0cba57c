/*
 * Opens the phone, SMS or email app for a number or address by launching a tel:, sms: or mailto:
 * URI through Xamarin.Essentials. Each method catches its own failures, reports them to App Center
 * Crashes tagged with its method name under the analytics key, and shows the same generic failure
 * alert through the supplied dialog service.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;

namespace GalbeRio.UtilityClass
{
    public static class DeviceUtility
    {
        /// <summary>
        /// The number goes into the URI unchanged. Building the Uri happens inside the try, so a
        /// string that does not form a valid URI is reported and alerted the same way as a failed
        /// launch.
        /// </summary>
        public static async Task Call(string contactNumber, IDialogService dialogService)
        {
            try
            {
                await Launcher.OpenAsync(new Uri($"tel:{contactNumber}"));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "DeviceUtility.Call" } });

                await dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_FAILED_MESSAGE, Constants.ALERTVIEW_OK);
            }
        }

        public static async Task SendEmail(string email, IDialogService dialogService)
        {
            try
            {
                // A null or empty address ends the call silently, with no alert.
                if (string.IsNullOrEmpty(email))
                {
                    return;
                }

                // The launch is posted to the main thread and not awaited, so a failure inside it
                // is handled within the posted action.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        await Launcher.OpenAsync(new Uri($"mailto:{email}"));
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "DeviceUtility.SendEmail" } });

                        await dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_FAILED_MESSAGE, Constants.ALERTVIEW_OK);
                    }
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "DeviceUtility.SendEmail" } });

                await dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_FAILED_MESSAGE, Constants.ALERTVIEW_OK);
            }
        }

        /// <summary>
        /// Works like Call but with the sms: scheme; its failures are tagged
        /// "DeviceUtility.SendSMS".
        /// </summary>
        public static async Task SendSms(string contactNumber, IDialogService dialogService)
        {
            try
            {
                await Launcher.OpenAsync(new Uri($"sms:{contactNumber}"));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "DeviceUtility.SendSMS" } });

                await dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_FAILED_MESSAGE, Constants.ALERTVIEW_OK);
            }
        }
    }
}
