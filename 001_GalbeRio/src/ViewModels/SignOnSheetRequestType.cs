/*
 * SignOnSheetValidateClockedIn is 0, the default; SignOnSheetLoadList is 1.
 */
namespace GalbeRio.ViewModels
{
	public enum SignOnSheetRequestType
	{
		SignOnSheetValidateClockedIn,
		SignOnSheetLoadList
	}
}
