using System;
using System.Collections.Generic;

namespace GalbeRio.Common.Models.DigitalOccurence
{
    /// <summary>
    /// One entry of a site's log as the manager sees it.
    /// </summary>
    public class DigitalOccurrenceSiteLogDetail
    {
        public int Id { get; set; }
        public DateTime DateCreated { get; set; }
        public DigitalOccurrenceLogTypesEnum LogType { get; set; }
        public string Note { get; set; }
        public List<DigitalOccurenceAttachmentDetail> Attachments { get; set; } = new List<DigitalOccurenceAttachmentDetail>();
    }
}
