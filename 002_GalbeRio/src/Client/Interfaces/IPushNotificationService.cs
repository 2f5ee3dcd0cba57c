/*
 * Declares push notification calls: saving a device registration (a separate Android call takes
 * only a Firebase token), subscribing or unsubscribing lists of person ids, and updating a
 * message's publish status.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Common.Models;

namespace GalbeRio.Client.Interfaces
{
    public interface IPushNotificationService
    {
        Task<string> SaveNotificationRegistration(DeviceRegistrationModel deviceRegistration);

        Task<string> SaveAndroidNotificationRegistration(string firebaseToken);

        Task<bool> SubscribePushNotificationRecipient(List<int> personIds);

        Task UpdatePublishNotificationStatus(int messageId, string status);

        Task UnsubscribePushNotificationRecipient(List<int> personIds);
    }
}
