/*
 * Marks a forced clock-out as Optional (zero) or Required (one).
 */
namespace GalbeRio.Common.Models
{
    public enum ForceClockOutType
    {
        Optional,
        Required
    }
}
