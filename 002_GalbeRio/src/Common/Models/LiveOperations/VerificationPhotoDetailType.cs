/*
 * Kinds of verification photo detail: a signature, a capture, or a location capture.
 */
namespace GalbeRio.Common.Models.LiveOperations
{
    public enum VerificationPhotoDetailType
    {
        SignaturePhoto = 0,
        CapturePhoto = 1,
        CaptureLocationPhoto = 2
    }
}
