using System;

namespace GalbeRio.Common.Models.SelfEmployed
{
    /// <summary>
    /// A pay cycle and the invoice generated for it.
    /// </summary>
    public class PayCycleWithInvoice
    {
        public int Id { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int EmployeeSelfEmployedInvoiceId { get; set; }
        public string InvoiceNumber { get; set; }
        /// <summary>
        /// Shown like an invoice period: both days plus the year of EndDate.
        /// </summary>
        public string SelectionListDisplayText => string.Format(Constants.SelfEmployed.INVOICE_PERIOD_FORMAT, StartDate.ToString(Constants.DEFAULT_MONTH_DAY_FORMAT), EndDate.ToString(Constants.DEFAULT_MONTH_DAY_FORMAT), EndDate.ToString(Constants.DEFAULT_YEAR_FORMAT));
    }
}
