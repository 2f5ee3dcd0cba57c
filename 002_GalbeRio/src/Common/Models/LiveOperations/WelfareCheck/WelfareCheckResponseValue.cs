/*
 * One welfare-check response together with its follow-ups; Type tells SMS from push notification
 * when the live status picks the latest of each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace GalbeRio.Common.Models.LiveOperations.WelfareCheck
{
    public class WelfareCheckResponseValue
    {
        public int TimesheetEntryId { get; set; }
        public int WelfareCheckId { get; set; }
        public DateTime DateSent { get; set; }
        public bool HasResponse { get; set; }
        public string Type { get; set; }
        public int ParentWelfareCheckId { get; set; }
        public List<WelfareCheckFollowUp> FollowUps { get; set; }
        /// <summary>
        /// True when this check was answered, or when any follow-up was. A null FollowUps list with
        /// no direct answer gives false.
        /// </summary>
        public bool HasGroupResponse
        {
            get
            {
                if (HasResponse)
                    return true;
                return FollowUps == null ? false : FollowUps.Any(f => f.HasResponse);
            }
        }
    }
}
