/*
 * Kinds of compliance renewal; License has no value, so it takes 3.
 */
namespace GalbeRio.Common.Models.ComplianceRenewal
{
    public enum ComplianceRenewalTypeEnum
    {
        Renewals = 1,
        SecurityLicence = 2,
        License
    }
}
