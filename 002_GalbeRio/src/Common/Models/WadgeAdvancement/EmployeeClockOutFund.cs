using System;

namespace GalbeRio.Common.Models.WadgeAdvancement
{
    /// <summary>
    /// The fund earned by a clocked-out time clock entry.
    /// </summary>
    public class EmployeeClockOutFund
    {
        public decimal Amount { get; set; }
    }
}
