namespace GalbeRio.Views.Common.MyProfile.ViewModel
{
	/// <summary>
	/// My profile field type.
	/// </summary>
	public enum MyProfileFieldType
	{
		/// <summary>
		/// Text is 0 and is the default for an unset field type.
		/// </summary>
		Text,
		Mobile,
		Email
	}
}
