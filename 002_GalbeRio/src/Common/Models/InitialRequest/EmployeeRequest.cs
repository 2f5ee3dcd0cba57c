using System;

namespace GalbeRio.Common.Models.InitialRequest
{
    /// <summary>
    /// What the app must ask the employee on start.
    /// </summary>
    public class EmployeeRequest
    {
        public int RequiredComplianceCount { get; set; }
        public PolicyDocumentCount PolicyDocumentCount { get; set; }
    }
}
