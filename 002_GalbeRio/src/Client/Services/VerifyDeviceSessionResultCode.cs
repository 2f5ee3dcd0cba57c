/*
 * Reports whether a device session exists, using the explicit values zero and one.
 */
namespace GalbeRio.Client.Services
{
    public enum VerifyDeviceSessionResultCode
    {
        NotExisting = 0,

        Existing = 1
    }
}
