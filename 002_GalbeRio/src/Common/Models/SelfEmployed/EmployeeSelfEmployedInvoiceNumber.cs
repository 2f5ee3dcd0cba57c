using System;

namespace GalbeRio.Common.Models.SelfEmployed
{
    /// <summary>
    /// The employee's latest invoice number.
    /// </summary>
    public class EmployeeSelfEmployedInvoiceNumber
    {
        public string InvoiceNumber { get; set; }
        public int LastInvoiceNumber { get; set; }
    }
}
