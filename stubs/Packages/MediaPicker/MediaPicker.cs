// Stand-in for the media picker library the Android head's ImageProviderService calls (gallery and
// camera). It takes the app's own option and error-code types, so, unlike the other package
// stand-ins, it is compiled into the app's assembly (GalbeRio.csproj) and not into
// GalbeRio.Stubs.Packages. The picture handed over is the file the phone's setting names; none
// set means the user cancelled.
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GalbeRio.Common.Models.MediaPicker;

namespace MediaPicker
{
    /// <summary>A picked or taken picture.</summary>
    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
            AlbumPath = path;
            OriginalFilename = System.IO.Path.GetFileName(path);
        }

        public string Path { get; }

        public string AlbumPath { get; }

        public string OriginalFilename { get; }

        public ImageProviderErrorCode? ErrorCode { get; set; }

        public Stream GetStream() => File.OpenRead(Path);
    }

    public class MediaPicker
    {
        public static MediaPicker Current { get; } = new MediaPicker();

        /// <summary>The picture file the gallery and the camera hand over, or null (cancelled).</summary>
        public static string PictureFile { get; set; }

        public bool IsPickPhotoSupported => true;

        public bool IsTakePhotoSupported => true;

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default) => Task.FromResult(Picture());

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options = null, CancellationToken token = default) => Task.FromResult(Picture());

        static MediaFile Picture() => PictureFile == null ? null : new MediaFile(PictureFile);
    }
}
