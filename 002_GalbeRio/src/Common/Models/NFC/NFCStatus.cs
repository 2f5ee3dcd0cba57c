/*
 * Whether an NFC record is active; InActive is the default 0.
 */
namespace GalbeRio.Common.Models.NFC
{
    public enum NFCStatus
    {
        InActive = 0,
        Active = 1,
    }
}
