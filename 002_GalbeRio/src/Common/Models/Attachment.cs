/*
 * A stored file attachment whose path is its stored file name; it reports itself as a remote
 * attachment.
 */
namespace GalbeRio.Common.Models
{
    public class Attachment : BaseAttachment
    {
        public int FileAttachmentID { get; set; }
        public string FileName { get; set; }
        public string AzureFileName { get; set; }
        /// <summary>
        /// Relative URL made from "fileattachments/" and the stored name, for example
        /// "fileattachments/abc.pdf".
        /// </summary>
        public string FileAttachmentURL { get { return string.Format("{0}/{1}", "fileattachments", AzureFileName); } }
        public override string FilePath => AzureFileName;
        public override CommonAttachmentFileType AttachmentFileType => CommonAttachmentFileType.Remote;
    }
}
