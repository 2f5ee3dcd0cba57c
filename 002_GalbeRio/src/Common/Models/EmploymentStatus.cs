/*
 * Lists employment kinds, with Unknown as the default zero value.
 */
namespace GalbeRio.Common.Models
{
    public enum EmploymentStatus
    {
        Unknown,
        Casual,
        PartTime,
        FullTime,
        ZeroHours,
        FullTimeRotate,
        SelfEmployed
    }
}
