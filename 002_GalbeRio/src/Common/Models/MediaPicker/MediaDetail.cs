using System.IO;

namespace GalbeRio.Common.Models.MediaPicker
{
    /// <summary>
    /// A photo handed back by the device's image provider: where it was saved and its content, or
    /// only the error that stopped the pick.
    /// </summary>
    public class MediaDetail
    {
        public string Path { get; }
        public Stream Stream { get; }
        public string AlbumPath { get; }
        public string OriginalFilename { get; }

        /// <summary>
        /// Null when the photo was provided.
        /// </summary>
        public ImageProviderErrorCode? ErrorCode { get; }

        public MediaDetail(string path, Stream stream, string albumPath, string originalFilename, ImageProviderErrorCode? errorCode)
        {
            Path = path;
            Stream = stream;
            AlbumPath = albumPath;
            OriginalFilename = originalFilename;
            ErrorCode = errorCode;
        }

        public MediaDetail(ImageProviderErrorCode errorCode)
        {
            ErrorCode = errorCode;
        }
    }
}
