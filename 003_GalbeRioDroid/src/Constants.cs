/*
 * Fixed strings for the Android project: the listen connection string and hub name for an Azure
 * Notification Hub, and the IDs of the notification channels it posts to.
 */
namespace GalbeRio.Droid
{
    public static class Constants
    {
        public const string ListenConnectionString = "Endpoint=sb://notificationhub.servicebus.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<SHARED_ACCESS_KEY>";
        public const string NotificationHubName = "guardhouseadhocnotificationhub";
        public const string CHANNEL_ID = "fcm_fallback_notification_channel";
        public const string WELFARECHECK_CHANNEL_ID = "welfareCheck_CHANNEL";
        public const string WELFARECHECK_CHANNEL_MANAGER_ID = "welfareCheck_manager_CHANNEL";
    }
}
