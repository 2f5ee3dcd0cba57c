using System;

namespace GalbeRio.Common.Models.StaffTimeSheet
{
    /// <summary>
    /// The employee's approved hours for a week.
    /// </summary>
    public class WeeklyAprrovedTimeSheet
    {
        public double TotalHours { get; set; }
    }
}
