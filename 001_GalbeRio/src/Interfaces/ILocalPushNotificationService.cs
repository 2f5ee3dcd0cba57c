namespace GalbeRio.Interfaces
{
    /// <summary>
    /// Local push notification service.
    /// </summary>
    public interface ILocalPushNotificationService
    {
        /// <summary>
        /// Create notification.
        /// </summary>
        /// <param name="title">Notification title.</param>
        /// <param name="message">Notification message.</param>
        void CreateNotification(string title, string message, int notificationId);
    }
}
