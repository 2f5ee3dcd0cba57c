using System;

namespace GalbeRio.Common.Models.InitialRequest
{
    /// <summary>
    /// Policy documents the employee has not acknowledged yet, by kind.
    /// </summary>
    public class PolicyDocumentCount
    {
        public int CompanyDocumentCount { get; set; }
        public int SiteDocumentCount { get; set; }
        public int CustomerDocumentCount { get; set; }
        public int ConfirmedShiftRequiredCount { get; set; }

        public int TotalCount => CompanyDocumentCount + SiteDocumentCount + CustomerDocumentCount + ConfirmedShiftRequiredCount;
    }
}
