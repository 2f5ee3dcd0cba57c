/*
 * Describes a local file for a multipart request, holding its stream or bytes, its names and its
 * file kind, and maps that kind to a content-type header value.
 */
using System;
using System.IO;

namespace GalbeRio.Common.Models
{
    /// <summary>
    /// File kinds a part can carry; SignatureFile is sent with the JPEG type.
    /// </summary>
    public enum MultipartFileType
    {
        jpeg, png, pdf, SignatureFile
    }
    public class MultipartRequestFile : BaseAttachment
    {
        public MultipartRequestFile()
        {
        }
        /// <summary>
        /// Copy constructor: the new object points to the same Stream and byte array instances as
        /// the source, not to copies of their contents.
        /// </summary>
        public MultipartRequestFile(MultipartRequestFile multipartRequestFile)
        {
            Id = multipartRequestFile.Id;
            Stream = multipartRequestFile.Stream;
            MultiPartFileType = multipartRequestFile.MultiPartFileType;
            FileName = multipartRequestFile.FileName;
            CompleteFilePath = multipartRequestFile.CompleteFilePath;
            ImageByteArray = multipartRequestFile.ImageByteArray;
            Type = multipartRequestFile.Type;
        }
        public string Id { get; set; }
        public Stream Stream { get; set; }
        public MultipartFileType MultiPartFileType { get; set; }
        public string FileName { get; set; }
        public string CompleteFilePath { get; set; }
        /// <summary>
        /// FilePath is the bare FileName, not CompleteFilePath.
        /// </summary>
        public override string FilePath => FileName;
        public byte[] ImageByteArray { get; set; }
        public string Type { get; set; }
        public override CommonAttachmentFileType AttachmentFileType => CommonAttachmentFileType.Local;
        /// <summary>
        /// jpeg and SignatureFile give "image/jpeg", png gives "image/png" and pdf gives
        /// "application/pdf"; any other value, such as an integer cast to the enum, gives an empty
        /// string.
        /// </summary>
        public string HeaderTypeValue
        {
            get
            {
                switch (MultiPartFileType)
                {
                    case MultipartFileType.jpeg:
                    case MultipartFileType.SignatureFile:
                        return "image/jpeg";
                    case MultipartFileType.png:
                        return "image/png";
                    case MultipartFileType.pdf:
                        return "application/pdf";
                    default:
                        return "";
                }
            }
        }
    }
}
