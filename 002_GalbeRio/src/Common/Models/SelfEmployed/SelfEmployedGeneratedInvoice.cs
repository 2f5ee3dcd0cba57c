/*
 * Holds one generated self-employed invoice: its number, the company's currency sign, the total
 * payable and the timesheet lines it bills.
 */
using System;
using System.Collections.Generic;

namespace GalbeRio.Common.Models.SelfEmployed
{
    /// <summary>
    /// An invoice generated for a self-employed pay period.
    /// </summary>
    public class SelfEmployedGeneratedInvoice
    {
        public int Id { get; set; }
        public string InvoiceNumber { get; set; }
        public string CompanyCurrencySign { get; set; }
        public decimal TotalPayable { get; set; }
        /// <summary>
        /// Starts as an empty list, so lines can be added to a new instance without a null check.
        /// </summary>
        public List<EmployeeSelfEmployedInvoiceShift> EmployeeSelfEmployedInvoiceShifts { get; set; } = new List<EmployeeSelfEmployedInvoiceShift>();
    }
}
