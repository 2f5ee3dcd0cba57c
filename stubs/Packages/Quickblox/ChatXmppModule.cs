// Stand-in for the QuickBlox chat SDK (its cloud can't be had here; dialogs and messages live in an in-memory store).
namespace Quickblox.Sdk.Modules.ChatXmppModule
{
    /// <summary>
    /// The real-time chat connection. There is no XMPP server here: messages "sent" through it
    /// are written straight into the in-memory store, where message queries find them.
    /// </summary>
    public class ChatXmppClient
    {
        private readonly ClientContext _context;

        internal ChatXmppClient(ClientContext context)
        {
            _context = context;
        }

        public GroupChatManager GetGroupChatManager(string groupJid, string dialogId)
        {
            return new GroupChatManager(_context, groupJid, dialogId);
        }
    }

    /// <summary>Sends to one group dialog, found by its id or else by its room JID.</summary>
    public class GroupChatManager
    {
        private readonly ClientContext _context;
        private readonly string _groupJid;
        private readonly string _dialogId;

        internal GroupChatManager(ClientContext context, string groupJid, string dialogId)
        {
            _context = context;
            _groupJid = groupJid;
            _dialogId = dialogId;
        }

        /// <summary>
        /// Stores the message in the dialog as sent now by the logged-in user. Returns false when
        /// no user is logged in, the dialog is unknown, or the user is not one of its occupants.
        /// </summary>
        public bool SendMessage(string message)
        {
            return QuickbloxStore.AddMessage(_context.CurrentUserId, _dialogId, _groupJid, message) != null;
        }
    }
}

namespace Quickblox.Sdk.Modules.ChatXmppModule.Models
{
    /// <summary>A file attached to a chat message.</summary>
    public class AttachmentTag
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public string Url { get; set; }
    }
}
