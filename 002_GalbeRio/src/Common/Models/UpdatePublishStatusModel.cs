/*
 * Pairs a message id with a status string.
 */
namespace GalbeRio.Common.Models
{
    public class UpdatePublishStatusModel
    {
        public int MessageId { get; set; }
        public string Status { get; set; }
    }
}
