/*
 * A plain holder for the display fields of a compliance item, each property settable directly.
 */
namespace GalbeRio.Common.Models.Renewal
{
    public class BaseCompliance
    {
        public int Id { get; set; }
        public string DisplayDescription { get; set; }
        public string DisplayReferenceNumber { get; set; }
        public Attachment Attachment { get; set; }
        public string DisplayDateTime { get; set; }
        public bool HasRequiredFieldsWarning { get; set; }
    }

}
