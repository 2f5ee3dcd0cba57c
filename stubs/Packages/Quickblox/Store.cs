// Stand-in for the QuickBlox chat SDK (its cloud can't be had here; dialogs and messages live in an in-memory store).
using System;
using System.Collections.Generic;
using System.Linq;
using Quickblox.Sdk.GeneralDataModel.Models;
using Quickblox.Sdk.Modules.ChatModule.Models;
using Quickblox.Sdk.Modules.ContentModule.Models;
using Quickblox.Sdk.Modules.NotificationModule.Models;

namespace Quickblox.Sdk
{
    /// <summary>
    /// What the QuickBlox cloud would hold, kept in memory for the life of the process and shared
    /// by every QuickbloxClient. Callers lock Gate around every read and write, and hand out
    /// copies so that changes to returned objects never reach the store.
    /// </summary>
    internal static class QuickbloxStore
    {
        internal static readonly object Gate = new object();

        internal static readonly List<StoredUser> Users = new List<StoredUser>();
        internal static int LastUserId;

        /// <summary>Session token to user id; 0 for an application (base) session.</summary>
        internal static readonly Dictionary<string, int> Sessions = new Dictionary<string, int>();

        internal static readonly List<Dialog> Dialogs = new List<Dialog>();

        /// <summary>All messages in the order they were sent.</summary>
        internal static readonly List<Message> Messages = new List<Message>();

        internal static readonly Dictionary<int, StoredBlob> Blobs = new Dictionary<int, StoredBlob>();
        internal static int LastBlobId;

        internal static readonly List<StoredSubscription> Subscriptions = new List<StoredSubscription>();
        internal static int LastSubscriptionId;

        /// <summary>Push events that were sent; nothing delivers them.</summary>
        internal static readonly List<CreateEvent> Events = new List<CreateEvent>();

        private static long _lastObjectCounter;

        /// <summary>A new 24-hex-digit id: the time in seconds followed by a counter.</summary>
        internal static string NewObjectId()
        {
            _lastObjectCounter++;
            return string.Format("{0:x8}{1:x16}", UnixNow(), _lastObjectCounter);
        }

        internal static long UnixNow()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>The user of a session, or null for an unknown token or an application session.</summary>
        internal static int? UserOfSession(string token)
        {
            lock (Gate)
            {
                int userId;
                if (token != null && Sessions.TryGetValue(token, out userId) && userId > 0)
                {
                    return userId;
                }

                return null;
            }
        }

        internal static bool IsSession(string token)
        {
            lock (Gate)
            {
                return token != null && Sessions.ContainsKey(token);
            }
        }

        /// <summary>Public groups are open to everyone; other dialogs only to their occupants.</summary>
        internal static bool CanSee(Dialog dialog, int userId)
        {
            return dialog.Type == DialogType.PublicGroup || dialog.OccupantsIds.Contains(userId);
        }

        /// <summary>The dialog with this id, or else the one with this room JID, or null.</summary>
        internal static Dialog FindDialog(string dialogId, string roomJid)
        {
            var dialog = string.IsNullOrEmpty(dialogId) ? null : Dialogs.FirstOrDefault(d => d.Id == dialogId);
            if (dialog == null && !string.IsNullOrEmpty(roomJid))
            {
                dialog = Dialogs.FirstOrDefault(d => d.XmppRoomJid == roomJid);
            }

            return dialog;
        }

        /// <summary>
        /// Stores a message sent now by the user to the dialog and makes it the dialog's last
        /// message. Returns a copy of the stored message, or null when there is no user, no such
        /// dialog, or the user may not post in it.
        /// </summary>
        internal static Message AddMessage(int? senderId, string dialogId, string roomJid, string text)
        {
            if (senderId == null)
            {
                return null;
            }

            lock (Gate)
            {
                var dialog = FindDialog(dialogId, roomJid);
                if (dialog == null || !CanSee(dialog, senderId.Value))
                {
                    return null;
                }

                var message = new Message
                {
                    Id = NewObjectId(),
                    ChatDialogId = dialog.Id,
                    SenderId = senderId.Value,
                    MessageText = text,
                    DateSent = UnixNow()
                };
                Messages.Add(message);

                dialog.LastMessage = text;
                dialog.LastMessageDateSent = message.DateSent;
                dialog.LastMessageUserId = senderId.Value;
                dialog.UpdatedAt = DateTime.UtcNow;
                return message.Copy();
            }
        }
    }

    internal class StoredUser
    {
        internal Modules.UsersModule.Models.User User;
        internal string Password;
    }

    internal class StoredBlob
    {
        internal int OwnerId;
        internal Blob Blob;
        internal long? UploadedSize;
        internal string Location;
        internal bool Completed;
    }

    internal class StoredSubscription
    {
        internal int UserId;
        internal Subscription Subscription;
    }
}
