/*
 * Turns Firebase push messages into local Android notifications, choosing the tap target and
 * channel from keywords in the message body. The constructor creates the static
 * NotificationHubController with OnRosterPublishedReceived as its callback, and OnNewToken
 * forwards new tokens to it. Roster messages also show an in-app alert, fill
 * NotificationActivity's static fields and report a received status through UpdateStatus;
 * NotificationActivity later reports "read" through the same method. Version messages link to the
 * store listing only when ClientHelper finds a newer server version.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using GalbeRio.Droid;
using GalbeRio.Droid.Helpers;
using GalbeRio.Helpers;
using Firebase.Messaging;
using System.Collections.Generic;
using GalbeRio.Client;
using GalbeRio.Core.Models.DTO;
using GalbeRio.Common.Constants;
using GalbeRio.Common.Models.PushNotif;
using GalbeRio.Common.DependencyService;
using Xamarin.Forms;
using AndroidX.Core.App;
using GalbeRio.Droid.Controllers;
using GalbeRio.Common.Models.AndrideModels;
using Xamarin.Essentials;

namespace GalbeRio
{
    [Service(Name = "com.elbelix.guardhouse.MyFirebaseMessagingService")]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        const string TAG = "MyFirebaseMsgService";

        // Static and replaced on every construction, so static UpdateStatus only works once a
        // service instance has been created.
        private static NotificationHubController notificationHubController;

        public MyFirebaseMessagingService() : base()
        {
            notificationHubController = new NotificationHubController(Droid.Controllers.AndroidDeviceController.Instance, OnRosterPublishedReceived);
        }

        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);
            // Registration runs on the thread pool so the callback returns at once; an empty token
            // is dropped without registering.
            Task.Run(async () =>
            {
                if (string.IsNullOrEmpty(token))
                {
                    return;
                }
                await notificationHubController.UpdateRegistrationAndSubscription(token);
            });

        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            if (message == null)
            {
                System.Console.WriteLine($"MyFirebaseMessagingService.OnMessageReceived message is null");
                return;
            }

            try
            {
                // Only messages carrying a notification payload are shown; data-only messages end
                // here.
                RemoteMessage.Notification notif = message.GetNotification();
                if (notif == null)
                {
                    System.Console.WriteLine($"MyFirebaseMessagingService.OnMessageReceived Notification is null");
                    return;
                }

                SendNotification(notif.Title, notif.Body, message.Data);
            }
            catch (System.Exception e)
            {
                Console.WriteLine("OnMessageRecievedError : {0}", e.Message);
            }
        }


        void SendNotification(string title, string messageBody, IDictionary<string, string> data = null)
        {
            // In the default unchecked context the cast keeps the low 32 bits of Ticks, so ids
            // differ between calls and can be negative.
            var notificationId = (int)System.DateTime.Now.Ticks;
            var intent = new Intent(this, typeof(MainActivity));
            string channelId = "fcm_fallback_notification_channel";

            intent.AddFlags(ActivityFlags.ClearTop);

            bool needUpdateStatus = false;

            // An empty title or body posts nothing and skips the status update.
            if (string.IsNullOrEmpty(title) || string.IsNullOrEmpty(messageBody))
            {
                return;
            }

            // The payload is copied onto the MainActivity intent as extras so the activity
            // receives it when the notification is tapped.
            if (data != null)
            {
                foreach (var key in data.Keys)
                {
                    intent.PutExtra(key, data[key]);
                }
            }

            // This default tap target uses request code MainActivity.NOTIFICATION_ID with
            // UpdateCurrent, so each new message replaces the extras of the earlier pending intent
            // with that code.
            var pendingIntent = PendingIntent.GetActivity(this, MainActivity.NOTIFICATION_ID, intent, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);
            // The keyword checks run in order and the first match wins: "roster" and "version" are
            // case-sensitive, the two welfare phrases are not. A body matching none keeps the
            // default intent and fallback channel.
            if (messageBody.Contains("roster"))
            {
                ShowDialog(title, messageBody);
                if (data != null && data.Keys.Contains("rosteredMessageID"))
                {
                    var i = new Intent(this, typeof(NotificationActivity));
                    // These fields are static, so a later roster message overwrites what an
                    // earlier, still pending notification will show.
                    NotificationActivity.TITLE = title;
                    NotificationActivity.MESSAGE = messageBody;
                    var noteID = string.Empty;
                    data.TryGetValue("rosteredMessageID", out noteID);
                    if (!string.IsNullOrEmpty(noteID))
                    {
                        // A non-numeric ID throws here; the exception leaves SendNotification and
                        // is logged in OnMessageReceived, so no notification is posted.
                        NotificationActivity.MESSAGE_ID = int.Parse(noteID);
                        needUpdateStatus = true;
                    }

                    // Request code 0 without UpdateCurrent; the target is NotificationActivity,
                    // which reads the static fields set above.
                    pendingIntent = PendingIntent.GetActivity(this, 0, i, PendingIntentFlags.Immutable);
                }
            }
            else if (messageBody.Contains("version"))
            {
                // Blocks until the version check finishes; without a newer version the default
                // MainActivity intent stays.
                if (HasVersionUpdate())
                {
                    var uri = Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=com.elbelix.guardhouse");
                    intent = new Intent(Intent.ActionView, uri);
                    // SetFlags replaces the flags on the new store intent rather than adding to
                    // them.
                    intent.SetFlags(ActivityFlags.NewTask);
                    pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.Immutable);
                }
            }
            else if (messageBody.ToLower().Contains("please respond"))
            {
                try
                {
                    // Request code 1000 keeps this pending intent separate from the default one
                    // with code 100.
                    pendingIntent = PendingIntent.GetActivity(this, 1000, intent, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);
                    // Tells the dashboard subscriber with false and flags a pending welfare check
                    // before choosing the welfare channel.
                    MessagingCenter.Send<object, bool>(this, MessagingCenterKey.DashboardLoad.ToString(), false);
                    UserDefaultsManager.HasNewWelfareCheck = true;
                    channelId = "welfareCheck_CHANNEL";
                }

                catch (System.Exception e)
                {

                }
            }
            else if (messageBody.ToLower().Contains("this needs to be escalated"))
            {
                try
                {
                    // Shares request code 1000 with the welfare-check case, so UpdateCurrent makes
                    // the two share one pending intent.
                    pendingIntent = PendingIntent.GetActivity(this, 1000, intent, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);
                    channelId = "welfareCheck_manager_CHANNEL";
                }
                catch (System.Exception e)
                {

                }
            }

            CreateNotification(title, messageBody, pendingIntent, channelId, notificationId);

            // Reported only after the notification is posted and only when a roster message ID was
            // parsed.
            if (needUpdateStatus == true)
            {
                UpdateStatus(NotificationActivity.MESSAGE_ID, Constants.PUSH_NOTIFICATION_STATUS_RECEIVED);
            }
        }

        void CreateNotification(string title, string messageBody, PendingIntent pendingIntent, string channelId, int? notificationID = null)
        {
            if (pendingIntent == null)
            {
                // no notification in this case
                return;
            }
           
            var notificationBuilder = PushNotificationBase.Notification(title, messageBody, channelId).SetContentIntent(pendingIntent);
            // With no id given, a ticks-derived id is used the same way SendNotification builds
            // its own.
            int notID = !notificationID.HasValue ? (int)System.DateTime.Now.Ticks : notificationID.Value;
            PushNotificationBase.Create(notificationBuilder, notID);
        }

        bool HasVersionUpdate()
        {
            var client = new ClientHelper();
            // Waits on .Result, blocking the calling thread; ClientHelper catches its own errors,
            // so failures give false.
            return client.HasVersionUpdate().Result;
        }

        // When the intent has extras, they are copied into a RemoteMessage builder and the intent
        // is then passed to the base handling. Intents without extras, and any exception, also
        // fall back to the base handling.
        public override void HandleIntent(Intent intent)
        {
            try
            {
                if (intent.Extras != null)
                {
                    var builder = new RemoteMessage.Builder("MyFirebaseMessagingService");

                    foreach (string key in intent.Extras.KeySet())
                    {
                        // A null extra value throws on ToString, which falls through to the base
                        // handling in the catch.
                        builder.AddData(key, intent.Extras.Get(key).ToString());
                    }

                    base.HandleIntent(intent);
                }
                else
                {
                    base.HandleIntent(intent);
                }
            }
            catch (System.Exception e)
            {
                base.HandleIntent(intent);
            }
        }

        /// <summary>
        /// Listen for Roster Change from RosterPush
        /// </summary>
        internal async Task OnRosterPublishedReceived(RosterPushMessage rosterPushMessage, bool stateWasActiveOnReceive)
        {
            // No data is passed, so no roster message ID is parsed in SendNotification; the
            // received status is reported here instead.
            SendNotification(rosterPushMessage.Title, rosterPushMessage.Body);
            // Convert.ToInt32 limits Messageid to the int range, and anything outside that range
            // throws.
            await  notificationHubController.UpdateNotificationStatus(Convert.ToInt32(rosterPushMessage.Messageid), Constants.PUSH_NOTIFICATION_STATUS_RECEIVED);
        }

        // async void, so callers cannot await it; Task.Run unwraps the controller's Task and every
        // exception is dropped.
        public static async void UpdateStatus(int messageID, string status)
        {
            try
            {
                await Task.Run(() =>
                {
                    return notificationHubController.UpdateNotificationStatus(messageID, status);
                });
            }
            catch
            {

            }
        }

        private void ShowDialog(string title, string messageBody)
        {
            // The alert is queued on the main thread and any failure showing it is ignored.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await DependencyService.Get<IDialogService>().ShowDisplayAlertView(title, messageBody, Constants.ALERTVIEW_OK);
                }
                catch (System.Exception e)
                {

                }
            });
        }


    }
}
