/*
 * Modal presentation styles for showing the media picker; FullScreen is the default 0.
 */
namespace GalbeRio.Common.Models.MediaPicker
{
    public enum MediaPickerModalPresentationStyle
    {
        FullScreen  = 0,
        OverFullScreen  = 1
    }
}
