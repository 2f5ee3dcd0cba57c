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
    }
}
