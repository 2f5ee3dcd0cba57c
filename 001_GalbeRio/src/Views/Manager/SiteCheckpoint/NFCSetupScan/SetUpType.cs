/*
 * ScanNFCTag is 0 and the default, then NFCTagSetupAdd 1, NFCTagSetupUpdate 2.
 */
namespace GalbeRio.Views.Manager.SiteCheckpoint.NFCSetupScan
{
	public enum SetUpType
	{
		ScanNFCTag,
		NFCTagSetupAdd,
		NFCTagSetupUpdate
	}
}
