// Stand-in for the QuickBlox chat SDK (its cloud can't be had here; dialogs and messages live in an in-memory store).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quickblox.Sdk.Modules.ChatModule.Models
{
    /// <summary>Dialog kinds; the numbers are the ones the type filters compare against.</summary>
    public enum DialogType
    {
        PublicGroup = 1,
        Group = 2,
        Private = 3
    }

    /// <summary>A chat dialog as kept by the in-memory store.</summary>
    public class Dialog
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public DialogType Type { get; set; }

        /// <summary>The user who created the dialog.</summary>
        public int UserId { get; set; }

        public List<int> OccupantsIds { get; set; } = new List<int>();

        /// <summary>The group-chat room; null for a private dialog.</summary>
        public string XmppRoomJid { get; set; }

        public string Photo { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime UpdatedAt { get; set; }

        public string LastMessage { get; set; }

        /// <summary>Unix time in seconds of the last message; 0 when there is none.</summary>
        public long LastMessageDateSent { get; set; }

        public int? LastMessageUserId { get; set; }

        internal Dialog Copy()
        {
            var copy = (Dialog)MemberwiseClone();
            copy.OccupantsIds = OccupantsIds == null ? new List<int>() : OccupantsIds.ToList();
            return copy;
        }
    }
}

namespace Quickblox.Sdk.Modules.ChatModule.Requests
{
    using Quickblox.Sdk.GeneralDataModel.Filters;

    public class RetrieveMessagesRequest
    {
        public FilterAggregator Filter { get; set; }

        public int Skip { get; set; }

        /// <summary>0 means the default page size of 100.</summary>
        public int Limit { get; set; }
    }

    public class RetrieveDialogsRequest
    {
        public FilterAggregator Filter { get; set; }

        public int Skip { get; set; }

        /// <summary>0 means the default page size of 100.</summary>
        public int Limit { get; set; }
    }

    /// <summary>Changes to a dialog; a null member leaves that part unchanged.</summary>
    public class UpdateDialogRequest
    {
        public string DialogId { get; set; }

        /// <summary>Occupants to add.</summary>
        public EditedOccupants PushAll { get; set; }

        /// <summary>Occupants to remove.</summary>
        public EditedOccupants PullAll { get; set; }

        public string Name { get; set; }

        public string PhotoLink { get; set; }
    }

    public class EditedOccupants
    {
        public List<int> OccupantsIds { get; set; }
    }
}

namespace Quickblox.Sdk.Modules.ChatModule.Responses
{
    using Quickblox.Sdk.GeneralDataModel.Models;
    using Quickblox.Sdk.Modules.ChatModule.Models;

    public class RetrieveMessagesResponse
    {
        public int Skip { get; set; }

        public int Limit { get; set; }

        public Message[] Items { get; set; }
    }

    public class RetrieveDialogsResponse
    {
        public int TotalEntries { get; set; }

        public int Skip { get; set; }

        public int Limit { get; set; }

        public Dialog[] Items { get; set; }
    }

    /// <summary>
    /// The dialog fields as the server names them, for use in filters such as
    /// <c>() =&gt; new DialogResponse().Type</c>; Type is the number of the DialogType.
    /// </summary>
    public class DialogResponse
    {
        public string Id { get; set; }

        public int Type { get; set; }
    }
}
