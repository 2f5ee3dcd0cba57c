/*
 * Stages of a compliance renewal process; Rejected is 0, the default value.
 */
namespace GalbeRio.Common.Models.ComplianceRenewal
{
    public enum ProcessStatusEnum
    {
        Rejected = 0,
        Approved = 1,
        Submitted = 2,
        Followup = 3,
        Requested = 4
    }
}
