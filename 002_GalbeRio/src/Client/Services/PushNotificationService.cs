/*
 * Registers this device for push notifications and manages which person ids it receives them for.
 * Subscription depends on push values stored in UserDefaultsManager: PushNotifAuthorization must
 * already be set, or subscribing makes no request. Unsubscribing reuses the stored PnsHandle. The
 * remaining calls save a registration, save an Android Firebase token, and report a message's
 * publish status, each stamped with the current employee and company ids where a model carries
 * them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.Interfaces;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.PushNotif;
using GalbeRio.Helpers;

namespace GalbeRio.Client.Services
{
    public class PushNotificationService : BaseService, IPushNotificationService
    {
        public async Task<string> SaveNotificationRegistration(DeviceRegistrationModel deviceRegistration)
        {
            var response = await CustomSendAsync(EndpointName.FirstEndpoints.SaveNotificationRegistration, null, deviceRegistration);
            // The body is read as text and parsed by Json.NET. For a JSON string body such as
            // "\"abc\"", the parsed value's ToString() gives abc without quotes, while an object
            // body comes back as its JSON text.
            var strRes = response.Content.ReadAsStringAsync().Result;

            return JsonConvert.DeserializeObject(strRes).ToString();
        }

        public async Task<bool> SubscribePushNotificationRecipient(List<int> personIds)
        {
            // Without the stored authorization, no request is made and false is returned.
            if (string.IsNullOrEmpty(UserDefaultsManager.PushNotifAuthorization))
            {
                return false;
            }

            // AppVersion joins the version and the build, so version 1.4 and build 12 give
            // "1.4(12)". DeviceId comes from the platform implementation resolved through
            // DependencyService.
            var deviceRegistration = new DeviceRegistrationModel
            {
                Authorization = UserDefaultsManager.PushNotifAuthorization,
                Handle = UserDefaultsManager.PushNotifHandle,
                NotificationHubType = UserDefaultsManager.PushNotifHubType,
                Platform = UserDefaultsManager.PushNotifPlatform,
                PnsHandle = UserDefaultsManager.PushNotifPnsHandle,
                PersonIds = personIds,
                DeviceId = DependencyService.Get<IDeviceController>().GetIdentifier(),
                AppVersion = Xamarin.Essentials.AppInfo.VersionString + "(" + Xamarin.Essentials.AppInfo.BuildString + ")",
                EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                CompanyId = UserDefaultsManager.CurrentUserCompanyId
            };

            var response = await CustomSendAsync(EndpointName.SecondEndpoints.SubscribePushNotificationRecipient, null, deviceRegistration);

            // Only the HTTP status decides the result; the response body is not read.
            return response.IsSuccessStatusCode;
        }

        public async Task UpdatePublishNotificationStatus(int messageId, string status)
        {
            // Ids of zero or less return without a request, so a caller with no message id can
            // pass 0 safely.
            if (messageId <= 0)
            {
                return;
            }

            var model = new UpdatePublishStatusModel
            {
                MessageId = messageId,
                Status = status
            };

            await CustomSendAsync(EndpointName.FirstEndpoints.UpdatePublishNotificationStatus, null, model);
        }

        public async Task UnsubscribePushNotificationRecipient(List<int> personIds)
        {
            // Unlike subscribing, this does not check the stored authorization, and nothing from
            // the response is returned to the caller.
            var unsubscribePushNotificationRecipientRequest = new UnsubscribePushNotificationRecipientRequest
            {
                PersonIds = personIds,
                PnsHandle = UserDefaultsManager.PushNotifPnsHandle,
                EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                CompanyId = UserDefaultsManager.CurrentUserCompanyId
            };

            await CustomSendAsync(EndpointName.SecondEndpoints.UnsubscribePushNotificationRecipient, null, unsubscribePushNotificationRecipientRequest);
        }

        public async Task<string> SaveAndroidNotificationRegistration(string firebaseToken)
        {
            // The Firebase token is sent with the current employee and company ids, and the
            // endpoint's reply is read back as a string.
            var androidTokenRegister = new AndroidTokenRegister
            {
                DeviceToken = firebaseToken,
                EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                CompanyId = UserDefaultsManager.CurrentUserCompanyId
            };

            return await CustomSendAsync<string>(EndpointName.SecondEndpoints.RegisterAndroidToken, null, androidTokenRegister);
        }
    }
}
