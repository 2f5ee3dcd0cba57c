/*
 * States of a renewal request, with Pending as the default 0.
 */
namespace GalbeRio.Common.Models.Renewal
{
    public enum RenewalRequestStatus
    {
        Pending = 0,
        Rejected = 1,
        Approved = 2,
    }
}
