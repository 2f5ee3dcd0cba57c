using System;

namespace GalbeRio.Common.Models.Runsheet
{
    /// <summary>
    /// Starts a runsheet session from a template, optionally at a site.
    /// </summary>
    public class StartRunsheetRequest
    {
        public DateTime DateTime { get; set; }
        public int? SiteId { get; set; }
        public int RunsheetTemplateId { get; set; }
    }
}
