/*
 * Flags whether a compliance submission is new or an edit, and the outcome of an incident report
 * upload.
 */
namespace GalbeRio.Common.Models.ComplianceForm
{
    public enum ComplianceSubmittedType
    {
        Add = 0,
        Update = 1
    }

    public enum IncidentReporUploadStatus
    {
        Failed = 0,
        Pending = 1,
        Success = 2
    }
}
