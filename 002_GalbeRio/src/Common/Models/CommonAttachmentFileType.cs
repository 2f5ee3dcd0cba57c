/*
 * Marks an attachment as Remote (value zero) or Local (value one).
 */
namespace GalbeRio.Common.Models
{
    public enum CommonAttachmentFileType
    {
        Remote,
        Local
    }
}
