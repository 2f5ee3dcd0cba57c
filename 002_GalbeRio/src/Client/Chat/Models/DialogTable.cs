/*
 * Copies a chat SDK dialog into a flat row, so the dialog can be read back by its id without the
 * SDK's own model.
 */
using Quickblox.Sdk.Modules.ChatModule.Models;
using SQLite;

namespace GalbeRio.Client.Chat.Models
{
    /// <summary>
    /// A chat dialog as kept in the phone's chat database.
    /// </summary>
    public class DialogTable
    {
        /// <summary>
        /// The SQLite library uses this empty constructor to build rows when it reads them back.
        /// </summary>
        public DialogTable()
        {
        }

        public DialogTable(Dialog dialog)
        {
            DialogId = dialog.Id;
            Name = dialog.Name;
            DialogType = dialog.Type;
            XmppRoomJid = dialog.XmppRoomJid;
            Photo = dialog.Photo;
            // The table holds no list column, so occupant ids are joined into one string: ids 3
            // and 7 are stored as "3,7".
            OccupantIds = string.Join(",", dialog.OccupantsIds);
            LastMessage = dialog.LastMessage;
            LastMessageSent = dialog.LastMessageDateSent;
        }

        /// <summary>
        /// QBDatabase.GetDialog finds the row by this key.
        /// </summary>
        [PrimaryKey]
        public string DialogId { get; set; }
        public string Name { get; set; }
        public DialogType DialogType { get; set; }
        public string XmppRoomJid { get; set; }
        public string Photo { get; set; }
        public string OccupantIds { get; set; }
        public string LastMessage { get; set; }
        public long LastMessageSent { get; set; }
    }
}
