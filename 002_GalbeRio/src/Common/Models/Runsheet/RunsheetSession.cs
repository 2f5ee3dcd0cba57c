using System;
using System.Collections.Generic;

namespace GalbeRio.Common.Models.Runsheet
{
    /// <summary>
    /// One run of a runsheet template by an employee.
    /// </summary>
    public class RunsheetSession
    {
        public int Id { get; set; }
        public int RunsheetTemplateId { get; set; }
        public string Status { get; set; }
        public string RunsheetTemplateName { get; set; }
        public List<RunsheetSessionVisit> RunsheetSessionVisits { get; set; } = new List<RunsheetSessionVisit>();
    }
}
