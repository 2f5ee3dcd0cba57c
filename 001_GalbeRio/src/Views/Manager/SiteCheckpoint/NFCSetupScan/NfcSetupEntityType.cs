/*
 * Site is 0, the default; PatrolSite is 1.
 */
namespace GalbeRio.Views.Manager.SiteCheckpoint.NFCSetupScan
{
    public enum NfcSetupEntityType
    {
        Site,
        PatrolSite
    }
}
