/*
 * A push message with an id, title and body.
 */
namespace GalbeRio.Common.Models.PushNotif
{
    public class RosterPushMessage
    {
        public string Messageid { get; set; }

        public string Body { get; set; }

        public string Title { get; set; }
    }
}
