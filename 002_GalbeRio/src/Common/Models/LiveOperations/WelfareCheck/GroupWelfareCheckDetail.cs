/*
 * Adapts one sent welfare check for display. Its response entries are matched by channel type to
 * produce SMS and push-notification response labels. The follow-ups attached to those responses
 * are regrouped into GroupWelfareCheckFollowUpsDetail rows, one per follow-up send, and ordered by
 * date. WelfareCheckResponseValues must be set before any of the overridden properties are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalbeRio.Common.Models.LiveOperations.WelfareCheck;

namespace GalbeRio.Common.Models.LiveOperations.WelfareCheck
{
    //The purpose of this class is to generate different follow ups per welfare check sent
    public class GroupWelfareCheckDetail: GroupWelfareCheck
    {
        /// <summary>
        /// Response entries for this check, expected to hold at most one relevant entry per channel
        /// type. Only the first match of each type is used.
        /// </summary>
        public List<WelfareCheckResponseValue> WelfareCheckResponseValues { get; set; }

        public override string DisplayText
        {
            get
            {
                // The time is formatted with the shared default time format.
                return "Welfare Check : " + DateSent.ToString(Constants.DEFAULT_TIME_FORMAT);
            }
        }

        public override string SMSResponse
        {
            get
            {
                // Type is lower-cased before it is compared, so the key constant only matches if
                // it is lower-case. A null Type in any entry throws while the search runs.
                var smsResponse = WelfareCheckResponseValues.Where(w => w.Type.ToLower().Equals(Constants.WELFARE_CHECK_RESPONSE_SMS_KEY)).FirstOrDefault();

                // No SMS entry at all gives the empty-label text, which is kept apart from an
                // entry that exists but has no response.
                if (smsResponse == null)
                    return Constants.DEFAULT_EMPTY_LABEL;

                if (!smsResponse.HasResponse)
                    return Constants.WELFARE_CHECK_NO_RESPONSE_MESSAGE;

                return Constants.WELFARE_CHECK_OK_RESPONSE_MESSAGE;
            }
        }

        public override string PushNotificationResponse
        {
            get
            {
                // Same three-way result as SMSResponse, for the push-notification entry.
                var pushNotificationResponse = WelfareCheckResponseValues.Where(w => w.Type.ToLower().Equals(Constants.WELFARE_CHECK_RESPONSE_PUSH_NOTIFICATION_KEY)).FirstOrDefault();

                if (pushNotificationResponse == null)
                    return Constants.DEFAULT_EMPTY_LABEL;

                if (!pushNotificationResponse.HasResponse)
                    return Constants.WELFARE_CHECK_NO_RESPONSE_MESSAGE;

                return Constants.WELFARE_CHECK_OK_RESPONSE_MESSAGE;
            }
        }

        /// <summary>
        /// Rebuilt from the current response entries on every read; no result is cached.
        /// </summary>
        public List<GroupWelfareCheckFollowUpsDetail> GroupWelfareCheckFollowUpsDetails
        {
            get
            {
                var all = new List<WelfareCheckFollowUp>();

                var smsResponse = WelfareCheckResponseValues.FirstOrDefault(w => w.Type.ToLower().Equals(Constants.WELFARE_CHECK_RESPONSE_SMS_KEY));

                var pushNotificationResponse = WelfareCheckResponseValues.FirstOrDefault(w => w.Type.ToLower().Equals(Constants.WELFARE_CHECK_RESPONSE_PUSH_NOTIFICATION_KEY));

                // Each channel's FollowUps may be null or empty. In that case the channel adds
                // nothing, and the result can be an empty list.
                if(smsResponse?.FollowUps != null && smsResponse.FollowUps.Any())
                    all.AddRange(smsResponse.FollowUps);

                if (pushNotificationResponse?.FollowUps != null && pushNotificationResponse.FollowUps.Any())
                    all.AddRange(pushNotificationResponse.FollowUps);

               // Follow-ups that share both DateSent and WelfareCheckId become one group, which
               // can mix SMS and push entries. Index is the group's position in first-appearance
               // order of the merged list, with SMS entries first, set before the date sort.
               // Example: SMS follow-ups at 10:00 and 11:00 plus a push follow-up at 10:00 with
               // the same id give two groups, 10:00 with Index 0 and 11:00 with Index 1.
               return all.GroupBy(w => new { w.DateSent, w.WelfareCheckId })
                       .Select((w, index) => new GroupWelfareCheckFollowUpsDetail()
                    {
                           WelfareCheckId = w.Key.WelfareCheckId,
                           DateSent = w.Key.DateSent,
                           WelfareCheckResponseValues = w.ToList(),
                           Index = index
                       }).OrderBy(w => w.DateSent).ToList(); ;
            }
        }
    }
}
