/*
 * Adds the chosen delivery channels (SMS, email, push) and the sender's employee id to the shared
 * message fields.
 */
namespace  GalbeRio.Common.Models.BroadcastMessage
{
    public class BroadcastMessageOutBox : BaseBroadcastMessage
    {
        public bool Sms { get; set; }
        public bool Email { get; set; }
        public bool PushNotification { get; set; }
        public int SenderEmployeeId { get; set; }
    }
}
