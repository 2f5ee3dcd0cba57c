using System;

namespace GalbeRio.Common.Models.DigitalOccurence
{
    /// <summary>
    /// One entry of a site's daily occurrence log.
    /// </summary>
    public class DigitalOccurenceLog
    {
        public int Id { get; set; }
        public DateTime DateCreated { get; set; }
    }
}
