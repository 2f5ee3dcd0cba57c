/*
 * Callbacks a cell receives when a selected chat user is added or removed.
 */
using GalbeRio.Client.Chat.Models;

namespace GalbeRio.Client
{
    public interface IChatUserViewCell
    {
        void addedUser(QBSelectedUser selectedUser);

        void removedUser(QBSelectedUser selectedUser);
    }
}
