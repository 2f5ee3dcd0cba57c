// Stand-in for the QuickBlox chat SDK (its cloud can't be had here; dialogs and messages live in an in-memory store).
using Quickblox.Sdk.Modules.ChatXmppModule;
using Quickblox.Sdk.Modules.NotificationModule;

namespace Quickblox.Sdk
{
    /// <summary>
    /// Entry point: one object per app, holding the application settings and the session opened
    /// through AuthenticationClient, which all the other clients act under.
    /// </summary>
    public class QuickbloxClient
    {
        public QuickbloxClient(int applicationId, string authKey, string authSecret, string apiEndpoint, string chatEndpoint)
        {
            var context = new ClientContext(applicationId, apiEndpoint, chatEndpoint);
            AuthenticationClient = new AuthenticationClient(context);
            ChatClient = new ChatClient(context);
            ChatXmppClient = new ChatXmppClient(context);
            ContentClient = new ContentClient(context);
            NotificationClient = new NotificationClient(context);
            UsersClient = new UsersClient(context);
        }

        public AuthenticationClient AuthenticationClient { get; }

        public ChatClient ChatClient { get; }

        public ChatXmppClient ChatXmppClient { get; }

        public ContentClient ContentClient { get; }

        public NotificationClient NotificationClient { get; }

        public UsersClient UsersClient { get; }
    }

    /// <summary>The settings and current session shared by the clients of one QuickbloxClient.</summary>
    internal class ClientContext
    {
        internal ClientContext(int applicationId, string apiEndpoint, string chatEndpoint)
        {
            ApplicationId = applicationId;
            ApiEndpoint = apiEndpoint;
            ChatEndpoint = chatEndpoint;
        }

        internal int ApplicationId { get; }

        internal string ApiEndpoint { get; }

        internal string ChatEndpoint { get; }

        /// <summary>The token of the session opened last, or null.</summary>
        internal string Token { get; set; }

        /// <summary>True while Token names an open session of any kind.</summary>
        internal bool HasSession
        {
            get { return QuickbloxStore.IsSession(Token); }
        }

        /// <summary>The logged-in user, or null without a user session.</summary>
        internal int? CurrentUserId
        {
            get { return QuickbloxStore.UserOfSession(Token); }
        }
    }
}
