/*
 * Common base exposing an attachment's path and whether it is local or remote.
 */
namespace GalbeRio.Common.Models
{
    public abstract class BaseAttachment
    {
        public abstract string FilePath { get; }
        public abstract CommonAttachmentFileType AttachmentFileType { get; }
    }
}
