/*
 * One verification item. PhotoUrl can also hold a "latitude,longitude" string for location
 * entries.
 */
namespace GalbeRio.Common.Models.LiveOperations
{
    public class VerificationPhotoDetail
    {
        public string PhotoUrl { get; set; }
        public string Title { get; set; }
        public VerificationPhotoDetailType Type { get; set; }
    }
}
