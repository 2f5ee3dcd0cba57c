/*
 * Declares push notification handling: refreshing registration from a pnsHandle string, processing
 * received and tapped JSON payloads, and updating message status and the recipient.
 */
using System.Threading.Tasks;

namespace GalbeRio.Client.Interfaces
{
    public interface INotificationHubController
    {
        Task UpdateRegistrationAndSubscription(string pnsHandle);
        Task HandleReceivedMessage(string type, string jsonPayload, bool? stateWasActiveOnReceive);
        Task HandleOnClickNotification(string jsonPayload);
        Task UpdateNotificationStatus(int messageId, string status);
        Task UpdateUserRecipient();
    }
}
