/*
 * Bar styles for the multi picker; Black and BlackOpaque share 1, so they are the same value.
 */
namespace GalbeRio.Common.Models.MediaPicker
{
    public enum MultiPickerBarStyle
    {
        Default = 0,
        Black = 1,
        BlackOpaque = 1,
        BlackTranslucent = 2,
    }
}
