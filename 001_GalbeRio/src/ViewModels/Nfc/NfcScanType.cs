/*
 * Site is 0 and so the default; PatrolSite is 1.
 */
namespace GalbeRio.ViewModels.Nfc
{
    public enum NfcScanType
    {
        Site,
        PatrolSite
    }
}
