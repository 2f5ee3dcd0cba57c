using System;
using System.Linq;
using System.Net;
using GalbeRio.Client.Chat.Models;
using GalbeRio.CustomControls.ViewCell;
using GalbeRio.Helpers;
using Quickblox.Sdk.Modules.ChatModule.Models;

namespace GalbeRio.Views.Common.Chat
{
    /// <summary>
    /// One dialog's messages, oldest first: the signed-in user's as outgoing cells, everyone
    /// else's as incoming cells; Send posts the typed text to the dialog's group room.
    /// </summary>
    public partial class ChatDialogPage
    {
        const int MessagesLimit = 50;

        readonly DialogTable _dialog;

        bool IsGroupChat => _dialog.DialogType != DialogType.Private;

        public ChatDialogPage(DialogTable dialog)
        {
            _dialog = dialog;
            InitializeComponent();
            Title = dialog.Name;
            Appearing += ChatDialogPage_Appearing;
        }

        async void ChatDialogPage_Appearing(object sender, EventArgs e)
        {
            var response = await App.QbProvider.GetMessagesAsync(_dialog.DialogId, MessagesLimit, 0);
            if (response == null)
            {
                await DisplayAlert("Team Chat", "Messages could not be loaded. Please try again.", "OK");
                return;
            }

            MessagesSection.Clear();
            // The newest messages come first; they are shown oldest first.
            foreach (var message in Enumerable.Reverse(response.Result.Items))
            {
                if (message.SenderId == App.UserId)
                {
                    MessagesSection.Add(new OutgoingViewCell(message, IsGroupChat));
                }
                else
                {
                    var user = await SenderOf(message.SenderId);
                    MessagesSection.Add(new IncomingViewCell(message, user, IsGroupChat));
                }
            }
        }

        /// <summary>The sender from the cached chat users, else looked up in chat.</summary>
        async System.Threading.Tasks.Task<QBSelectedUser> SenderOf(int senderId)
        {
            var user = CachedData.Instance.ChatUsers?.FirstOrDefault(u => u.Id == senderId);
            if (user == null)
            {
                var chatUser = await App.QbProvider.GetUserAsync(senderId);
                user = new QBSelectedUser { Id = senderId, FullName = chatUser?.FullName };
            }

            return user;
        }

        void SendButton_Clicked(object sender, EventArgs e)
        {
            var text = MessageEntry.Text?.Trim();
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            // Message text is kept URL-encoded; the cells decode it for display.
            var sent = App.QbProvider.GetXmppClient()
                .GetGroupChatManager(_dialog.XmppRoomJid, _dialog.DialogId)
                .SendMessage(WebUtility.UrlEncode(text));
            if (!sent)
            {
                DisplayAlert("Team Chat", "The message could not be sent. Please try again.", "OK");
                return;
            }

            MessagesSection.Add(new OutgoingViewCell(text, IsGroupChat));
            MessageEntry.Text = string.Empty;
        }
    }
}
