/*
 * A list of approved timesheets under a header, for grouped display; the constructor copies the
 * source list's items into this list.
 */
using System.Collections.Generic;
namespace GalbeRio.Common.Models.StaffTimeSheet
{
    public class ApprovedTimeSheetGroup : List<ApprovedTimeSheet>
    {
        public string HeaderName { get; set; }

        public ApprovedTimeSheetGroup(string headerName, List<ApprovedTimeSheet> source) : base(source)
        {
            HeaderName = headerName;
        }
    }
}
