/*
 * Reasons an image provider fails: an exception, an unsupported pick or take, or a permission not
 * granted.
 */
namespace GalbeRio.Common.Models.MediaPicker
{
    public enum ImageProviderErrorCode
    {
        ExceptionError = 0,
        PickPhotoNotSupported = 1,
        TakePhotoNotSupported = 2,
        PermissionNotGranted = 3,
    }
}
