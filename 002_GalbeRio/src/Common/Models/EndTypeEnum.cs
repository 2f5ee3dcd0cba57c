/*
 * Byte-backed end kinds: Time is zero, Close one, Required two.
 */
namespace GalbeRio.Common.Models
{
    public enum EndTypeEnum : byte
    {
        Time,
        Close,
        Required
    }
}
