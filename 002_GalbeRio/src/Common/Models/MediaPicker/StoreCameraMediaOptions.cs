namespace GalbeRio.Common.Models.MediaPicker
{
    /// <summary>
    /// How a photo taken with the camera is stored and returned.
    /// </summary>
    public class StoreCameraMediaOptions
    {
        /// <summary>
        /// Folder the photo is saved in.
        /// </summary>
        public string Directory { get; set; }

        public PhotoSize PhotoSize { get; set; }

        public bool RotateImage { get; set; }

        public CameraDevice DefaultCamera { get; set; }
    }
}
