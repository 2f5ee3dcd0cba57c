using System;

namespace GalbeRio.Common.Models.WadgeAdvancement
{
    /// <summary>
    /// A withdrawal paid out to the employee.
    /// </summary>
    public class Disbursement
    {
        public int Id { get; set; }
        public decimal Amount { get; set; }
    }
}
