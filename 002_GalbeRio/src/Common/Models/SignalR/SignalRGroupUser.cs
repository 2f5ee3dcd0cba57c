/*
 * Pairs a group name with a recipient id.
 */
namespace GalbeRio.Common.Models.SignalR
{
    public class SignalRGroupUser
    {
        public string GroupName { get; set; }

        public string RecipientID { get; set; }
    }
}
