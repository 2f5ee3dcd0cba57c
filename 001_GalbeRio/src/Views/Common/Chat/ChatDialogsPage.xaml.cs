using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Client.Chat;
using GalbeRio.Client.Chat.Models;
using GalbeRio.CustomControls.ViewCell;
using GalbeRio.Helpers;
using Xamarin.Forms;

namespace GalbeRio.Views.Common.Chat
{
    /// <summary>
    /// The team chat's dialogs of the signed-in user, one name-and-photo row each; a row opens the
    /// dialog and New Chat picks users for a new one.
    /// </summary>
    public partial class ChatDialogsPage
    {
        public ChatDialogsPage()
        {
            InitializeComponent();
            // Loaded on opening, and again each time the page shows, e.g. back from a dialog.
            LoadDialogs();
            Appearing += (sender, e) => LoadDialogs();
        }

        /// <summary>
        /// Signs in to chat with the user's email when chat is not yet signed in as this user (a
        /// new start or a switch of account), and keeps the chat user in App. False when chat
        /// refused the login.
        /// </summary>
        public static async Task<bool> SignInToChat()
        {
            if (App.QbProvider != null && App.UserId > 0 && App.UserLogin == UserDefaultsManager.CurrentUserEmail)
            {
                return true;
            }

            App.QbProvider = App.QbProvider ?? new QbProvider();
            var deviceId = DependencyService.Get<GalbeRio.Common.Interfaces.IDeviceController>()?.GetIdentifier();
            var chatUserId = await App.QbProvider.LoginWithLoginValueAsync(UserDefaultsManager.CurrentUserEmail, Quickblox.Sdk.GeneralDataModel.Models.Platform.ANDROID, deviceId);
            if (chatUserId <= 0)
            {
                return false;
            }

            App.UserId = chatUserId;
            App.UserLogin = UserDefaultsManager.CurrentUserEmail;
            App.UserName = UserDefaultsManager.CurrentUserFullName;
            return true;
        }

        /// <summary>
        /// The rows are replaced in one step after the dialogs arrive, so two loads at once never
        /// mix their rows.
        /// </summary>
        async void LoadDialogs()
        {
            if (!await SignInToChat())
            {
                await DisplayAlert("Team Chat", "Chat could not be signed in. Please try again later.", "OK");
                return;
            }

            List<DialogTable> dialogs = await App.QbProvider.GetDialogsAsync(null);
            DialogsSection.Clear();
            foreach (var dialog in dialogs)
            {
                var cell = new NamePhotoViewCell(dialog.Photo, dialog.Name, null);
                cell.Tapped += async (s, args) => await Navigation.PushAsync(new ChatDialogPage(dialog));
                DialogsSection.Add(cell);
            }
        }

        async void NewChatButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ChatUsersPage());
        }
    }
}
