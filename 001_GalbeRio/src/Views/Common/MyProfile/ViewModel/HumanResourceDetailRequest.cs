namespace GalbeRio.Views.Common.MyProfile.ViewModel
{
	/// <summary>
    /// Request type.
    /// </summary>
    public enum HumanResourceDetailRequest
    {
		/// <summary>
		/// GetInformation is 0, so a default value never means save.
		/// </summary>
		GetInformation,
		SaveInformation
    }
}
