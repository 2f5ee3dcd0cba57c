using System;

namespace GalbeRio.Common.Models.EmployeeOnboard
{
    /// <summary>
    /// The server's answer to a shift confirmation: the shifts confirmed and whether documents
    /// must still be read.
    /// </summary>
    public class ConfirmedShiftDocumentRequest
    {
        public System.Collections.Generic.List<int> PublishedShiftIds { get; set; }
        public bool HasShiftDocuments { get; set; }
    }
}
