using System;

namespace GalbeRio.Common.Models.SelfEmployed
{
    /// <summary>
    /// One timesheet line stored on a generated self-employed invoice.
    /// </summary>
    public class EmployeeSelfEmployedInvoiceShift
    {
        public DateTime Day { get; set; }
        public string SiteName { get; set; }
        public decimal Hours { get; set; }
        public decimal TotalPay { get; set; }
    }
}
