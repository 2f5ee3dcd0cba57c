using System;

namespace GalbeRio.Common.Models.SelfEmployed
{
    /// <summary>
    /// Request to generate the invoice of a pay period.
    /// </summary>
    public class GenerateSelfEmployedInvoice
    {
        public int EmployeeId { get; set; }
        public int CompanyId { get; set; }
        public string InvoiceNumber { get; set; }
        public int GeneratedById { get; set; }
        public int PayCalendarId { get; set; }
        public DateTime PeriodStart { get; set; }
        public DateTime PeriodEnd { get; set; }
    }
}
