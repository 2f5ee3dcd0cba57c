using System.IO;
using System.Linq;
using Xamarin.Forms;

namespace GalbeRio.Helpers
{
    /// <summary>
    /// Tells how a file can be previewed from its path: a path that starts with a blob folder is on
    /// the server, any other path is on the device; the extension tells image, PDF or document.
    /// </summary>
    public static class FileHelper
    {
        static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp" };
        static readonly string[] DocumentExtensions = { ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx" };
        const string PdfExtension = ".pdf";

        /// <summary>
        /// True when the path is a server path inside the given blob folder, such as
        /// "fileattachments/a.png".
        /// </summary>
        public static bool CheckUrlFormat(string path, string sourceFolder)
        {
            return !string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(sourceFolder) && path.StartsWith(sourceFolder);
        }

        public static FilePreviewerFileType GetFileType(string path, string sourceFolder)
        {
            if (string.IsNullOrEmpty(path))
            {
                return FilePreviewerFileType.Unknown;
            }

            var extension = Path.GetExtension(path).ToLower();
            var isRemote = CheckUrlFormat(path, sourceFolder);

            if (ImageExtensions.Contains(extension))
            {
                return isRemote ? FilePreviewerFileType.RemoteImage : FilePreviewerFileType.LocalImage;
            }
            if (extension == PdfExtension)
            {
                if (isRemote)
                {
                    return FilePreviewerFileType.RemotePDF;
                }
                // Android has no in-app PDF view, so a local PDF opens in another app there.
                return Device.RuntimePlatform == Device.Android ? FilePreviewerFileType.LocalPDFAndroid : FilePreviewerFileType.LocalPDFiOS;
            }
            if (DocumentExtensions.Contains(extension))
            {
                return isRemote ? FilePreviewerFileType.RemoteDocument : FilePreviewerFileType.LocalDocument;
            }
            return FilePreviewerFileType.Unknown;
        }
    }
}
