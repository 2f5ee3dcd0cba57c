using System;

namespace GalbeRio.Common.Models.WadgeAdvancement
{
    /// <summary>
    /// The amount the employee may withdraw now.
    /// </summary>
    public class EmployeeAvailableFund
    {
        public decimal AvailableFund { get; set; }
        public string BankAccount { get; set; }
        public decimal TransferFee { get; set; }
    }
}
