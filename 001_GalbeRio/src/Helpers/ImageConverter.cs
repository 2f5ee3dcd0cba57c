using System.IO;
using System.Threading.Tasks;
using SignaturePad.Forms;
using Xamarin.Forms;

namespace GalbeRio.Helpers
{
    /// <summary>
    /// Turns signatures and photos into the bytes the server takes.
    /// </summary>
    public static class ImageConverter
    {
        /// <summary>
        /// Black strokes on white, the way every signature in the app is saved.
        /// </summary>
        public static ImageConstructionSettings StandardImageSettings()
        {
            return new ImageConstructionSettings
            {
                BackgroundColor = Color.White,
                StrokeColor = Color.Black
            };
        }

        /// <summary>
        /// Reads the stream from its current position to the end.
        /// </summary>
        public static async Task<byte[]> ReadFully(Stream input)
        {
            using (var memoryStream = new MemoryStream())
            {
                await input.CopyToAsync(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
