using System.IO;
using Xamarin.Forms;

namespace GalbeRio.Helpers
{
    /// <summary>
    /// Tells stored attachments from files on the device, and what kind of file a path holds.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// A path holding the folder name, such as "fileattachments", is an attachment stored on
        /// the server; any other path is a file on the device.
        /// </summary>
        public static bool CheckUrlFormat(string path, string remoteFolder)
        {
            return !string.IsNullOrEmpty(path) && path.Contains(remoteFolder);
        }

        /// <summary>
        /// Images and PDFs by their extension, in any letter case; a local PDF is opened the way
        /// its platform does. Any other extension is a document, and an empty path is Unknown.
        /// </summary>
        public static FilePreviewerFileType GetFileType(string path, string remoteFolder)
        {
            if (string.IsNullOrEmpty(path))
            {
                return FilePreviewerFileType.Unknown;
            }

            var isRemote = CheckUrlFormat(path, remoteFolder);
            switch (Path.GetExtension(path).ToLower())
            {
                case ".jpg":
                case ".jpeg":
                case ".png":
                case ".gif":
                case ".bmp":
                    return isRemote ? FilePreviewerFileType.RemoteImage : FilePreviewerFileType.LocalImage;
                case ".pdf":
                    if (isRemote)
                    {
                        return FilePreviewerFileType.RemotePDF;
                    }
                    return Device.RuntimePlatform == Device.iOS ? FilePreviewerFileType.LocalPDFiOS : FilePreviewerFileType.LocalPDFAndroid;
                default:
                    return isRemote ? FilePreviewerFileType.RemoteDocument : FilePreviewerFileType.LocalDocument;
            }
        }
    }
}
