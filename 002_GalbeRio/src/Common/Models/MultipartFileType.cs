/*
 * Lowercase file kinds for multipart uploads: jpeg, png and pdf.
 */
namespace GalbeRio.Common.Models
{
    public enum MultipartFileType
    {
        jpeg,
        png,
        pdf
    }
}
