using System;

namespace GalbeRio.Common.Models.WadgeAdvancement
{
    /// <summary>
    /// One line of the employee's wage advancement history.
    /// </summary>
    public class EmployeeWageAdvancementLedger
    {
        public int Id { get; set; }
        public decimal Amount { get; set; }
        public LedgerAction Action { get; set; }
        public DateTime DateCreated { get; set; }
    }
}
