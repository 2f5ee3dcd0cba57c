/*
 * Video quality levels, rising in number from Low at 0 to High at 2.
 */
namespace GalbeRio.Common.Models.MediaPicker
{
    public enum VideoQuality
    {
        Low = 0,
        Medium = 1,
        High = 2
    }
}
