/*
 * Adds site sharing settings, customer shift IDs and the publisher's ID to the base publish-week
 * fields.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
    public class ShareToSubcontractorRequest : ShiftToShareRequest
    {
        public IEnumerable<SetSiteSharingParam> SiteSharingParams { get; set; }
        public IEnumerable<int> CustomerShiftIDs { get; set; }
        public int PublishedById { get; set; }
    }
}
