/*
 * Holds received messages (inbox) and sent messages (outbox) as two lists in one container.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models.BroadcastMessage
{
    public class BroadcastMessageList
    {
        public List<BroadcastMessageInbox> Inbox { get; set; }
        public List<BroadcastMessageOutBox> Outbox { get; set; }
    }
}
