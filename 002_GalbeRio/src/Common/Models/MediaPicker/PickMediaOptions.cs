namespace GalbeRio.Common.Models.MediaPicker
{
    /// <summary>
    /// How a photo picked from the gallery is returned.
    /// </summary>
    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }

        public bool RotateImage { get; set; }
    }
}
