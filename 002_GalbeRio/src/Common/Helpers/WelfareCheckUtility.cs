/*
 * Builds the display text for a welfare check follow-up from its zero-based position and send
 * time.
 */
using System;
namespace GalbeRio.Common.Helpers
{
    public static class WelfareCheckUtility
    {
        public static readonly string FIRST_FOLLOWUP_LABEL = "1st ";
        public static readonly string SECOND_FOLLOWUP_LABEL = "2nd ";
        public static readonly string THIRD_FOLLOWUP_LABEL = "3rd ";

        public static string WelfareCheckFollowUpDisplayText(DateTime dateSent, int index)
        {
            var text = string.Empty;

            // Shifts the index to an ordinal: 0 gives "1st ", 1 gives "2nd ", 2 gives "3rd ". Any
            // other value, such as 5 or -1, leaves no prefix, so only "Follow up : " and the time
            // appear.
            index++;

            switch (index)
            {
                case 1:
                    text = FIRST_FOLLOWUP_LABEL;
                    break;
                case 2:
                    text = SECOND_FOLLOWUP_LABEL;
                    break;
                case 3:
                    text = THIRD_FOLLOWUP_LABEL;
                    break;
            }

            // The time is formatted with Constants.DEFAULT_TIME_FORMAT.
            return string.Format("{0}Follow up : {1}", text,dateSent.ToString(Constants.DEFAULT_TIME_FORMAT));    
        }
    }
}
