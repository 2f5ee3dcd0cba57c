/*
 * Fifteen cell kinds numbered 0 to 14 in order; Photo is 0 and the default.
 */
namespace GalbeRio.Views.Common.MyProfile.View
{
	/// <summary>
	/// My profile page view cell.
	/// </summary>
	public enum MyProfilePageViewCell
	{
		Photo,
		FirstName,
		LastName,
		Email,
		Mobile,
		Pin,
        MyDocuments,
        SecurityLicenses,
        Renewals,
		CompanyCompliance,
		SubcontractorCompliance,
		BankingAndTaxDetails,
		HRDetails,
        PayslipAdvice,
        /// <summary>
        /// NFCSetUp is the last member, at 14.
        /// </summary>
        NFCSetUp
    }
}
