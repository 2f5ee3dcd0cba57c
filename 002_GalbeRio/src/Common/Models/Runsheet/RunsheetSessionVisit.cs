using System;

namespace GalbeRio.Common.Models.Runsheet
{
    /// <summary>
    /// One patrol site visit of a runsheet session; Status is one of the RunsheetConstants
    /// status values.
    /// </summary>
    public class RunsheetSessionVisit
    {
        public int RunsheetSessionVisitId { get; set; }
        public int PatrolSiteId { get; set; }
        public string PatrolSiteName { get; set; }
        public string Status { get; set; }
    }
}
