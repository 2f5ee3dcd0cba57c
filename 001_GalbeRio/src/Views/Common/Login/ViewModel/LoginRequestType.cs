/*
 * Twelve request kinds numbered 0 to 11 in declaration order; GetVersionUpdate is 0 and the
 * default.
 */
namespace GalbeRio.Views.Common.Login.ViewModel
{
	/// <summary>
	/// Login request type.
	/// </summary>
	public enum LoginRequestType
	{
        GetVersionUpdate,
		GetIdentity,
        GetAccessToken,
        GetAPIV2Token,
		GetUserInformation,
        GetUserAccounts,
        GetCompanyConfig,
        GetActiveEmployees,
        GetEmployeeConfig,
        GetDeviceSession,
        SwitchCompany,
        /// <summary>
        /// Generic is the last member, at 11.
        /// </summary>
        Generic
	}
}
