using System;

namespace GalbeRio.Common.Models.DigitalOccurence
{
    /// <summary>
    /// Sets whether a log entry is visible to the customer.
    /// </summary>
    public class DigitalOccurenceShowToCustomer
    {
        public int Id { get; set; }
        public bool ShowToCustomer { get; set; }
    }
}
