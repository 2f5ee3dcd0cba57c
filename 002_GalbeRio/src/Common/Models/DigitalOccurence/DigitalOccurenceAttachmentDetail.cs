namespace GalbeRio.Common.Models.DigitalOccurence
{
    /// <summary>
    /// A file attached to an occurrence log entry; AttachmentPathLink is where the previewer opens
    /// it from.
    /// </summary>
    public class DigitalOccurenceAttachmentDetail
    {
        public string FileName { get; set; }
        public string AttachmentPathLink { get; set; }
    }
}
