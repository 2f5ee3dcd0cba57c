// Stand-in for the QuickBlox chat SDK (its cloud can't be had here; dialogs and messages live in an in-memory store).
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Quickblox.Sdk.Http;
using Quickblox.Sdk.Modules.NotificationModule.Models;
using Quickblox.Sdk.Modules.NotificationModule.Requests;
using Quickblox.Sdk.Modules.NotificationModule.Responses;

namespace Quickblox.Sdk.Modules.NotificationModule
{
    /// <summary>
    /// Push subscriptions and push events. Nothing is delivered to devices here; subscriptions
    /// and sent events are kept in the in-memory store. Every call needs a logged-in user.
    /// </summary>
    public class NotificationClient
    {
        private readonly ClientContext _context;

        internal NotificationClient(ClientContext context)
        {
            _context = context;
        }

        /// <summary>The logged-in user's subscriptions (200), or 401 without a user session.</summary>
        public Task<HttpResponse<GetSubscriptionResponse[]>> GetSubscriptionsAsync()
        {
            var userId = _context.CurrentUserId;
            if (userId == null)
            {
                return Respond.Failure<GetSubscriptionResponse[]>(HttpStatusCode.Unauthorized);
            }

            lock (QuickbloxStore.Gate)
            {
                var items = QuickbloxStore.Subscriptions
                    .Where(s => s.UserId == userId.Value)
                    .Select(s => new GetSubscriptionResponse { Subscription = s.Subscription.Copy() })
                    .ToArray();
                return Respond.With(HttpStatusCode.OK, items);
            }
        }

        /// <summary>Removes one of the logged-in user's subscriptions (200), or 404 when it has none by that id.</summary>
        public Task<HttpResponse> DeleteSubscriptionsAsync(int subscriptionId)
        {
            var userId = _context.CurrentUserId;
            if (userId == null)
            {
                return Respond.Status(HttpStatusCode.Unauthorized);
            }

            lock (QuickbloxStore.Gate)
            {
                var removed = QuickbloxStore.Subscriptions.RemoveAll(s => s.UserId == userId.Value && s.Subscription.Id == subscriptionId);
                return Respond.Status(removed > 0 ? HttpStatusCode.OK : HttpStatusCode.NotFound);
            }
        }

        /// <summary>
        /// Subscribes the logged-in user's device (201). A device already subscribed by the same
        /// user is replaced, so each device has at most one subscription.
        /// </summary>
        public Task<HttpResponse<GetSubscriptionResponse[]>> CreateSubscriptionsAsync(CreateSubscriptionsRequest request)
        {
            var userId = _context.CurrentUserId;
            if (userId == null)
            {
                return Respond.Failure<GetSubscriptionResponse[]>(HttpStatusCode.Unauthorized);
            }

            if (request == null || request.DeviceRequest == null || string.IsNullOrEmpty(request.DeviceRequest.Udid)
                || request.PushToken == null || string.IsNullOrEmpty(request.PushToken.ClientIdentificationSequence))
            {
                return Respond.Failure<GetSubscriptionResponse[]>((HttpStatusCode)422);
            }

            lock (QuickbloxStore.Gate)
            {
                QuickbloxStore.Subscriptions.RemoveAll(s => s.UserId == userId.Value && s.Subscription.DeviceRequest.Udid == request.DeviceRequest.Udid);
                var subscription = new Subscription
                {
                    Id = ++QuickbloxStore.LastSubscriptionId,
                    DeviceRequest = request.DeviceRequest.Copy()
                };
                QuickbloxStore.Subscriptions.Add(new StoredSubscription { UserId = userId.Value, Subscription = subscription });
                return Respond.With(HttpStatusCode.Created, new[] { new GetSubscriptionResponse { Subscription = subscription.Copy() } });
            }
        }

        /// <summary>Records a push event (201); it needs a message and at least one recipient id.</summary>
        public Task<HttpResponse<CreateEvent>> CreateEventAsync(CreateEventRequest request)
        {
            if (_context.CurrentUserId == null)
            {
                return Respond.Failure<CreateEvent>(HttpStatusCode.Unauthorized);
            }

            var sent = request == null ? null : request.Event;
            if (sent == null || sent.Message == null || sent.ExternalUserId == null || string.IsNullOrWhiteSpace(sent.ExternalUserId.Ids))
            {
                return Respond.Failure<CreateEvent>((HttpStatusCode)422);
            }

            lock (QuickbloxStore.Gate)
            {
                var stored = sent.Copy();
                QuickbloxStore.Events.Add(stored);
                return Respond.With(HttpStatusCode.Created, stored.Copy());
            }
        }
    }
}

namespace Quickblox.Sdk.Modules.NotificationModule.Models
{
    using Quickblox.Sdk.GeneralDataModel.Models;

    public enum Environment
    {
        DEVELOPMENT,
        PRODUCTION
    }

    public enum NotificationChannelType
    {
        APPLE,
        GCM
    }

    public enum NotificationType
    {
        PUSH
    }

    /// <summary>The push token a device got from its platform's push service.</summary>
    public class PushToken
    {
        public string ClientIdentificationSequence { get; set; }

        public Environment Environment { get; set; }
    }

    /// <summary>A device registered for push notifications.</summary>
    public class Subscription
    {
        public int Id { get; set; }

        public DeviceRequest DeviceRequest { get; set; }

        internal Subscription Copy()
        {
            return new Subscription { Id = Id, DeviceRequest = DeviceRequest == null ? null : DeviceRequest.Copy() };
        }
    }

    /// <summary>A plain-text push message.</summary>
    public class SimplePushMessage
    {
        public SimplePushMessage(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    /// <summary>The recipients of a push event, as comma-separated user ids.</summary>
    public class User
    {
        public string Ids { get; set; }
    }

    public class CreateEvent
    {
        public NotificationType NotificationType { get; set; }

        public SimplePushMessage Message { get; set; }

        public User ExternalUserId { get; set; }

        public Environment Environment { get; set; }

        public string EventName { get; set; }

        internal CreateEvent Copy()
        {
            var copy = (CreateEvent)MemberwiseClone();
            copy.ExternalUserId = ExternalUserId == null ? null : new User { Ids = ExternalUserId.Ids };
            return copy;
        }
    }
}

namespace Quickblox.Sdk.Modules.NotificationModule.Requests
{
    using Quickblox.Sdk.GeneralDataModel.Models;
    using Quickblox.Sdk.Modules.NotificationModule.Models;

    public class CreateSubscriptionsRequest
    {
        public DeviceRequest DeviceRequest { get; set; }

        public PushToken PushToken { get; set; }

        /// <summary>The push channel.</summary>
        public NotificationChannelType Name { get; set; }
    }

    public class CreateEventRequest
    {
        public CreateEvent Event { get; set; }
    }
}

namespace Quickblox.Sdk.Modules.NotificationModule.Responses
{
    using Quickblox.Sdk.Modules.NotificationModule.Models;

    public class GetSubscriptionResponse
    {
        public Subscription Subscription { get; set; }
    }
}
