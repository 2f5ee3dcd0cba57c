/*
 * Holds two incident report flags: one for site reports and one for requiring a clock-in.
 */
namespace GalbeRio.Common.Models.ComplianceForm
{
    public class IncidentReportConfig
    {
        public bool IncidentReportSiteReportEnabled { get; set; }
        public bool IncidentReportRequiredClockInEnabled { get; set; }
    }
}
