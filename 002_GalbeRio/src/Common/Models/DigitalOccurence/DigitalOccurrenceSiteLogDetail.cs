using System;

namespace GalbeRio.Common.Models.DigitalOccurence
{
    /// <summary>
    /// One entry of a site's log as the manager sees it.
    /// </summary>
    public class DigitalOccurrenceSiteLogDetail
    {
        public int Id { get; set; }
        public DateTime DateCreated { get; set; }
    }
}
