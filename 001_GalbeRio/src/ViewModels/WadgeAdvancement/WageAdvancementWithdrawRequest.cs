/*
 * GettingFundInformation is 0 and the default; WithdrawFund is 1.
 */
namespace GalbeRio.ViewModels.WadgeAdvancement
{
	public enum WageAdvancementWithdrawRequest
	{
		GettingFundInformation,
		WithdrawFund
	}
}
