/*
 * One follow-up round of a welfare check, built by GroupWelfareCheckDetail. Its SMS and push
 * labels come from entries in this round only. Index feeds the display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalbeRio.Common.Helpers;
using GalbeRio.Common.Models.LiveOperations.WelfareCheck;

namespace GalbeRio.Common.Models.LiveOperations.WelfareCheck
{
    public class GroupWelfareCheckFollowUpsDetail : GroupWelfareCheck
    {
        /// <summary>
        /// Position assigned when the rounds are grouped, passed with DateSent to
        /// WelfareCheckUtility to build the row text.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Follow-up entries that share this round's DateSent and WelfareCheckId.
        /// </summary>
        public List<WelfareCheckFollowUp> WelfareCheckResponseValues { get; set; }

        public override string DisplayText
        {
            get
            {
                return WelfareCheckUtility.WelfareCheckFollowUpDisplayText(DateSent, Index);
            }
        }

        public override string SMSResponse
        {
            get
            {
                // If several entries of the same type are present, the first one decides the
                // label. The lower-case matching works as in GroupWelfareCheckDetail.
                var smsResponse = WelfareCheckResponseValues.Where(w => w.Type.ToLower().Equals(Constants.WELFARE_CHECK_RESPONSE_SMS_KEY)).FirstOrDefault();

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
                var pushNotificationResponse = WelfareCheckResponseValues.Where(w => w.Type.ToLower().Equals(Constants.WELFARE_CHECK_RESPONSE_PUSH_NOTIFICATION_KEY)).FirstOrDefault();

                if (pushNotificationResponse == null)
                    return Constants.DEFAULT_EMPTY_LABEL;

                if (!pushNotificationResponse.HasResponse)
                    return Constants.WELFARE_CHECK_NO_RESPONSE_MESSAGE;

                return Constants.WELFARE_CHECK_OK_RESPONSE_MESSAGE;
            }
        }
    }
}
