namespace GalbeRio.Common.Models.MediaPicker
{
    /// <summary>
    /// How a photo taken with the camera is stored: its folder, its size, whether it is turned
    /// upright and which camera opens first.
    /// </summary>
    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public bool RotateImage { get; set; }
        public CameraDevice DefaultCamera { get; set; }
    }
}
