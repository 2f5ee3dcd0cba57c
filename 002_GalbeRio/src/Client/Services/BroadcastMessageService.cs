/*
 * Wraps the broadcast-message endpoints of the remote API. Each method builds either query
 * parameters or a request body and passes them, with a FirstEndpoints name, to CustomSendAsync
 * from BaseService. It then returns either the typed result or whether the HTTP status was a
 * success. The inbox/outbox call reads the current user's employee id from UserDefaultsManager
 * instead of taking it as an argument, so that setting must already hold the signed-in user. The
 * class declares no fields, and its methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalbeRio.Client.Services
{
    using GalbeRio.Client.Adapters;
    using GalbeRio.Client.BaseHttpClient;
    using GalbeRio.Client.Interfaces;

    using GalbeRio.Common.Models;
    using GalbeRio.Common.Models.BroadcastMessage;

    public class BroadcastMessageService : BaseService, IBroadcastMessageService
    {
        public async Task<BroadcastMessageList> GetEmployeeBroadcastInboxOutboxMessages()
        {
            // The employee id is converted to its decimal string and sent as the single query
            // value employeeID.
            KeyValuePair<string, string>[] parameters = { new KeyValuePair<string, string>("employeeID", GalbeRio.Helpers.UserDefaultsManager.CurrentUserEmployeeId.ToString()) };
            // The generic overload returns the reply already typed as BroadcastMessageList, so no
            // status check happens in this method.
            return await CustomSendAsync<BroadcastMessageList>(GalbeRio.Client.BaseHttpClient.EndpointName.FirstEndpoints.GetEmployeeBroadcastInboxOutboxMessages, parameters);
        }

        public async Task<bool> SendBroadcastMessage(string title, string body, List<int> employeeIds, bool hasSms, bool hasEmail, bool hasNotification, bool requiresConfirmation)
        {
            // The adapter folds all seven arguments into one request model, which is sent as the
            // body; the null second argument means no query values are added.
            var requestModel = BroadcastMessageAdapter.MapToBroadcastMessageRequest(title, body, employeeIds, hasSms, hasEmail, hasNotification, requiresConfirmation);
            var result = await CustomSendAsync(GalbeRio.Client.BaseHttpClient.EndpointName.FirstEndpoints.SendBroadcastMessage, null, requestModel);
            // True means only that the status was in the 2xx range; the response body is not read.
            return result.IsSuccessStatusCode;
        }

        public async Task<bool> RequestSeenMessage(int inboxId)
        {
            KeyValuePair<string, string>[] parameters = { new KeyValuePair<string, string>("InboxID", inboxId.ToString()) };
            // Marking a message as seen sends only the inbox id; the result again reflects only
            // the status code.
            var result = await CustomSendAsync(GalbeRio.Client.BaseHttpClient.EndpointName.FirstEndpoints.RequestSeenMessage, parameters);
            return result.IsSuccessStatusCode;
        }

        public async Task<bool> RequestConfirmMessage(int inboxId)
        {
            KeyValuePair<string, string>[] parameters = { new KeyValuePair<string, string>("InboxID", inboxId.ToString()) };
            var result = await CustomSendAsync(GalbeRio.Client.BaseHttpClient.EndpointName.FirstEndpoints.RequestConfirmMessage, parameters);
            return result.IsSuccessStatusCode;
        }

        public async Task<List<BroadcastMessageOutboxEmployeeModel>> GetMessageStaffDetails(int outboxId)
        {
            KeyValuePair<string, string>[] parameters = { new KeyValuePair<string, string>("OutboxId", outboxId.ToString()) };
            // The outbox id selects one sent message, and the reply lists the per-employee records
            // for it.
            return await CustomSendAsync<List<BroadcastMessageOutboxEmployeeModel>>(GalbeRio.Client.BaseHttpClient.EndpointName.FirstEndpoints.GetMessageStaffDetails, parameters);
        }

        public async Task<bool> DeleteMessage(int messageId, BaseBroadcastMessageType messageType)
        {
            // Any messageType other than Inbox, including a value outside the enum, is sent as the
            // text Outbox.
            KeyValuePair<string, string>[] parameters =
            {
                new KeyValuePair<string, string>("ID", messageId.ToString()),
                new KeyValuePair<string, string>("messageType", messageType == BaseBroadcastMessageType.Inbox ? "Inbox" : "Outbox")
            };

            var result = await CustomSendAsync(GalbeRio.Client.BaseHttpClient.EndpointName.FirstEndpoints.DeleteMessage, parameters);

            // As with the other boolean methods, a non-2xx reply yields false rather than an
            // exception thrown here.
            return result.IsSuccessStatusCode;
        }
    }
}
