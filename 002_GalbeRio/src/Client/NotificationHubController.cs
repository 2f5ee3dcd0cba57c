/*
 * Handles push notifications for the app. Incoming payloads are parsed as roster messages and
 * passed to a callback supplied by the caller. Device registration sends the platform handle to a
 * push service resolved from DependencyService. Only after a registration succeeds are the handle,
 * authorization and hub type saved in UserDefaultsManager, and the user's person ids are then
 * subscribed if an access token is stored. PushNotificationServiceCommunicationController wraps
 * the push service calls and discards their exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.Interfaces;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.PushNotif;
using GalbeRio.Helpers;
namespace GalbeRio.Client
{
    public class NotificationHubController : INotificationHubController
    {
        /// <summary>
        /// Set only by the two-argument constructor. It stays null with the one-argument
        /// constructor, so HandleReceivedMessage needs the first form.
        /// </summary>
        Func<RosterPushMessage, bool, Task> onRosterPublishedReceived;
        internal IDeviceController deviceController;

        public NotificationHubController(IDeviceController deviceController, Func<RosterPushMessage, bool, Task> onRosterPublishedReceived)
        {
            this.deviceController = deviceController;
            this.onRosterPublishedReceived = onRosterPublishedReceived;
        }

        public NotificationHubController(IDeviceController deviceController)
        {
            this.deviceController = deviceController;
        }

        /// <summary>
        /// Click handling does nothing and returns an already completed task.
        /// </summary>
        public Task HandleOnClickNotification(string jsonPayload)
        {
            return Task.FromResult(0);
        }

        public async Task HandleReceivedMessage(string type, string jsonPayload, bool? stateWasActiveOnReceive)
        {
            // Every payload is read as a roster message whatever its type, and the callback always
            // gets true as its second argument.
            var rosterPushMessage = new RosterPushMessage();
            JsonConvert.PopulateObject(jsonPayload, rosterPushMessage);
            await onRosterPublishedReceived(rosterPushMessage, true);
        }

        /// <summary>
        /// Updates the registration and subscription since we cannot register the same app with the platform more than once. 
        /// </summary>
        public async Task UpdateRegistrationAndSubscription(string pnsHandle)
        {
            try
            {
                // An empty handle or a missing device controller ends the call before anything is
                // registered or saved.
                if (string.IsNullOrEmpty(pnsHandle)) return;

                if (deviceController == null)
                {
                    return;
                }
                

                var service = new PushNotificationServiceCommunicationController();

                var authorization = $"username:{deviceController.GetDeviceId()}";

                if (string.IsNullOrEmpty(authorization)) return;

                // The hub type depends only on whether the build is ad hoc.
                var pushNotificationHubType = deviceController.IsAdHocBuild ? "AdHoc" : "Development";

                if (Device.RuntimePlatform == Device.iOS)
                {
                    var model = new DeviceRegistrationModel()
                    {
                        PnsHandle = pnsHandle,
                        Platform = deviceController.NotificationHubPlatformName,
                        Authorization = authorization,
                        NotificationHubType = pushNotificationHubType
                    };

                    // iOS sends the full registration model; a null result stops here, so nothing
                    // is saved locally.
                    if ((await DependencyService.Get<IPushNotificationService>().SaveNotificationRegistration(model)) == null) return;
                }

                if (Device.RuntimePlatform == Device.Android)
                {
                    // Android sends only the handle. On any other platform both branches are
                    // skipped and the settings below are still written.
                    var deviceRegistration = await DependencyService.Get<IPushNotificationService>().SaveAndroidNotificationRegistration(pnsHandle);

                    if (deviceRegistration == null)
                        return;
                }

                // The same handle goes into both PushNotifHandle and PushNotifPnsHandle.
                UserDefaultsManager.PushNotifHandle = pnsHandle;
                UserDefaultsManager.PushNotifAuthorization = authorization;
                UserDefaultsManager.PushNotifHubType = pushNotificationHubType;
                UserDefaultsManager.PushNotifEnabled = true; //if you make it this far, it's enabled on remote server
                UserDefaultsManager.PushNotifPnsHandle = pnsHandle;
                UserDefaultsManager.PushNotifPlatform = deviceController.NotificationHubPlatformName;

                await UpdateUserRecipient();
            }
            catch (Exception exception)
            {
                // Errors go to App Center with the method name, platform and message and are not
                // rethrown, so callers see the task complete.
                var errorDictionary = new Dictionary<string, string>
                {
                    {Constants.ANALYTICS_METHOD_KEY, "NotificationHubController.UpdateRegistrationAndSubscription"},
                    {"Device Type", Device.RuntimePlatform},
                    {"Error message", exception.Message}
                };

                Crashes.TrackError(exception, errorDictionary);
            }
        }

        /// <summary>
        /// Each call builds a new wrapper, and any failure is dropped inside it.
        /// </summary>
        public async Task UpdateNotificationStatus(int messageId, string status)
        {
            PushNotificationServiceCommunicationController serviceController = new PushNotificationServiceCommunicationController();
            await serviceController.UpdatePublishNotificationStatus(messageId, status);
        }

        public async Task UpdateUserRecipient()
        {

            // No subscription is attempted without a stored access token.
            if (string.IsNullOrEmpty(UserDefaultsManager.AccessToken)) return;

            PushNotificationServiceCommunicationController serviceController = new PushNotificationServiceCommunicationController();
            await serviceController.UpdateUserRecipient();
        }
    }

    internal class PushNotificationServiceCommunicationController
    {
        IPushNotificationService pushNotificationService;
        public PushNotificationServiceCommunicationController()
        {
            // Resolves the platform push service once for each wrapper instance.
            pushNotificationService = DependencyService.Get<IPushNotificationService>();
        }

        internal async Task UpdatePublishNotificationStatus(int messageId, string status)
        {
            try
            {

                // Any exception is caught and dropped, so callers get a completed task.
                await pushNotificationService.UpdatePublishNotificationStatus(messageId, status);
            }
            catch (Exception)
            {

            }
        }

        internal async Task UpdateUserRecipient()
        {
            try
            {
                // UserPersonIds is a comma-separated list; an empty string means there is nothing
                // to subscribe.
                if (UserDefaultsManager.UserPersonIds.Length == 0) return;
                // For example "12,34" becomes [12, 34]. An entry that is not a number makes
                // int.Parse throw, the catch below absorbs it, and no ids are sent.
                var personIds = UserDefaultsManager.UserPersonIds.Split(',').ToList().Select(x => int.Parse(x)).ToList();
                await pushNotificationService.SubscribePushNotificationRecipient(personIds);
            }
            catch (Exception )
            {

            }
        }
    }

    class ServiceClientBaseController
    {
        public ServiceClientBaseController()
        {
        }
    }

}
