/*
 * Lets the signed-in user pick colleagues and start a group chat with them. On each appearance it
 * fetches the chat users tagged with the company id, caches them without the user themselves, and
 * rebuilds one check cell per user, telling each cell whether that user is already picked. The
 * cells report taps back through addedUser and removedUser, which keep the picked list across
 * reloads. Create makes a group dialog from that list and swaps this page for the new dialog's
 * page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalbeRio.Client;
using GalbeRio.Client.Chat.Models;
using GalbeRio.CustomControls.ViewCell;
using GalbeRio.Helpers;
using Quickblox.Sdk.Modules.ChatModule.Models;

namespace GalbeRio.Views.Common.Chat
{
    /// <summary>
    /// The company's chat users (tagged with the company id), one check cell each; Create opens a
    /// group dialog with the checked users.
    /// </summary>
    public partial class ChatUsersPage : IChatUserViewCell
    {
        /// <summary>
        /// Outlives each rebuild of the cells, so picks survive when the page appears again.
        /// </summary>
        readonly List<QBSelectedUser> _selectedUsers = new List<QBSelectedUser>();

        public ChatUsersPage()
        {
            InitializeComponent();
            Appearing += ChatUsersPage_Appearing;
        }

        async void ChatUsersPage_Appearing(object sender, EventArgs e)
        {
            var users = await App.QbProvider.GetUserByTag(UserDefaultsManager.CurrentUserCompanyId.ToString());
            // ChatDialogPage looks message senders up in this cached list before asking chat for
            // them.
            CachedData.Instance.ChatUsers = users
                .Where(u => u.Id != App.UserId)
                .Select(u => new QBSelectedUser { Id = u.Id, FullName = u.FullName })
                .ToList();

            UsersSection.Clear();
            foreach (var user in CachedData.Instance.ChatUsers)
            {
                UsersSection.Add(new ChatUserViewCell(this, user, _selectedUsers.Any(s => s.Id == user.Id)));
            }
        }

        public void addedUser(QBSelectedUser selectedUser)
        {
            _selectedUsers.Add(selectedUser);
        }

        public void removedUser(QBSelectedUser selectedUser)
        {
            // Drops every entry with this id, so one remove fully undoes even a repeated add.
            _selectedUsers.RemoveAll(u => u.Id == selectedUser.Id);
        }

        async void CreateButton_Clicked(object sender, EventArgs e)
        {
            if (_selectedUsers.Count == 0)
            {
                await DisplayAlert("New Chat", "Please select at least one user.", "OK");
                return;
            }

            // The dialog is named after everyone in it, the signed-in user first.
            var name = string.Join(", ", new[] { App.UserName }.Concat(_selectedUsers.Select(u => u.FullName)));
            // Occupant ids leave out the signed-in user, e.g. picks 12 and 34 give "12,34"; the
            // name also lists the signed-in user, as in "A, B, C".
            var occupants = string.Join(",", _selectedUsers.Select(u => u.Id));
            var dialog = await App.QbProvider.CreateDialogAsync(name, occupants, DialogType.Group);
            if (dialog == null)
            {
                await DisplayAlert("New Chat", "The chat could not be created. Please try again.", "OK");
                return;
            }

            // The dialog page is placed under this one before the pop, so the picker is replaced
            // and going back returns to the page that opened it.
            Navigation.InsertPageBefore(new ChatDialogPage(new DialogTable(dialog)), this);
            await Navigation.PopAsync();
        }
    }
}
