/*
 * The device camera to use; Rear is 0 and so the default.
 */
namespace GalbeRio.Common.Models.MediaPicker
{
    public enum CameraDevice
    {
        Rear = 0, 
        Front = 1
    }
}
