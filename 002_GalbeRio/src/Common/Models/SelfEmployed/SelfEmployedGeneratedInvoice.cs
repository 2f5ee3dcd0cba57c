using System;

namespace GalbeRio.Common.Models.SelfEmployed
{
    /// <summary>
    /// An invoice generated for a self-employed pay period.
    /// </summary>
    public class SelfEmployedGeneratedInvoice
    {
        public int Id { get; set; }
        public string InvoiceNumber { get; set; }
    }
}
