/*
 * An abstract welfare-check base carrying send date and ID. Its get-only virtual text properties
 * return null unless a subclass overrides them.
 */
using System;
namespace GalbeRio.Common.Models.LiveOperations.WelfareCheck
{
    public abstract class GroupWelfareCheck
    {
        public DateTime DateSent { get; set; }
        public int WelfareCheckId { get; set; }

        public virtual string DisplayText { get; }
        public virtual string SMSResponse { get; }
        public virtual string PushNotificationResponse { get; }
    }
}
