/*
 * Holds one total count of unread messages.
 */
namespace GalbeRio.Common.Models.PushNotif
{
    public class QBUnreadMessagesModel
    {
        public int Total {get;set;}
    }
}
