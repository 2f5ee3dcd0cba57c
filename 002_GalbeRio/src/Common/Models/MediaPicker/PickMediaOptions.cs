namespace GalbeRio.Common.Models.MediaPicker
{
    /// <summary>
    /// How a photo picked from the gallery is sized and whether it is turned upright.
    /// </summary>
    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public bool RotateImage { get; set; }
    }
}
