using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using SignaturePad.Forms;
using GalbeRio.Client.Services;

namespace GalbeRio.Helpers
{
    /// <summary>
    /// Turns signature pad images into bytes for upload.
    /// </summary>
    public static class ImageConverter
    {
        /// <summary>
        /// Black strokes on a white background, so a JPEG (which has no transparency) stays
        /// readable.
        /// </summary>
        public static ImageConstructionSettings StandardImageSettings()
        {
            return new ImageConstructionSettings
            {
                StrokeColor = Color.Black,
                BackgroundColor = Color.White
            };
        }

        /// <summary>
        /// Reads the whole stream from its current position into a byte array.
        /// </summary>
        public static Task<byte[]> ReadFully(Stream input)
        {
            return FileService.ReadFully(input);
        }
    }
}
