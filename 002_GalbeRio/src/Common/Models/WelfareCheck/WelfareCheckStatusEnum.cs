/*
 * Outcome of a welfare check: no detail, success or error.
 */
namespace GalbeRio.Common.Models.WelfareCheck
{
    public enum WelfareCheckStatusEnum
    {
        NoDetail = 0,
        Success = 1,
        Error = 2,
    }

}
