/*
 * Groups maximum-hour excess results with overtime cost details.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
    public class ShiftSupplementaryDetail
    {
        public List<ShiftExcessMaximumHour> MaximumHourDetails { get; set; }
        public List<OvertimeDetail> OvertimeDetails { get; set; }
    }
}
