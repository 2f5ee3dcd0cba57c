/*
 * The initial page a request concerns: policy documents, compliance renewal or onboarding.
 */
namespace GalbeRio.Common.Models.InitialRequest
{
    public enum InitialPageRequestEnum
    {
        PolicyDocument = 0,
        ComplianceRenewal = 1,
        OnBoarding = 2
    }

}
