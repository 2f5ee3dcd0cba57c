namespace GalbeRio.Views.Common.MyProfile.ViewModel
{
	/// <summary>
	/// Request type.
	/// </summary>
	public enum MyProfileRequestType
	{
		/// <summary>
		/// The values are 0 to 2, so a default-initialised request means LoadingInformation, never
		/// Logout.
		/// </summary>
		LoadingInformation,
        SaveEmployee,
        Logout
	}
}
