/*
 * Groups patrol site contacts of one contact type as a list, so each group can be shown under its
 * own header and icon. The constructor copies the given contacts into the list and records the
 * type. HeaderName and IconName derive display text and an icon name from that type.
 */
using System.Collections.Generic;

namespace GalbeRio.Client.Models.PatrolSites
{
    public class GroupedPatrolSiteContacts : List<PatrolSiteContact>
    {
        public PatrolSiteContactType PatrolSiteContactType { get; set; }
        public string HeaderName
        {
            get
            {
                switch (PatrolSiteContactType)
                {
                    case PatrolSiteContactType.Alarm:
                        return "Alarm Company";
                    case PatrolSiteContactType.Monitoring:
                        return "Monitoring Company";
                    case PatrolSiteContactType.CallOut:
                        return "Call Out Contacts";
                    // Any type other than Alarm, Monitoring or CallOut gives an empty header, and
                    // IconName does the same.
                    default:
                        return string.Empty;
                }
            }
        }

        public string IconName
        {
            get
            {
                switch (PatrolSiteContactType)
                {
                    case PatrolSiteContactType.Alarm:
                        return "icon_alarm";
                    case PatrolSiteContactType.Monitoring:
                        return "icon_monitoring";
                    case PatrolSiteContactType.CallOut:
                        return "icon_contact";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// The List base constructor copies the given elements, so passing null throws.
        /// </summary>
        public GroupedPatrolSiteContacts(PatrolSiteContactType patrolSiteContactType, List<PatrolSiteContact> patrolSiteContacts) : base(patrolSiteContacts)
        {
            PatrolSiteContactType = patrolSiteContactType;
        }
    }
}
