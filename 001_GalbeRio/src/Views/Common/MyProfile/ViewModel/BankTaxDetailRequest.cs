namespace GalbeRio.Views.Common.MyProfile.ViewModel
{
	/// <summary>
    /// Request type.
    /// </summary>
    public enum BankTaxDetailRequest
    {
		/// <summary>
		/// This has the same members as HumanResourceDetailRequest, but it is a separate type.
		/// </summary>
		GetInformation,
		SaveInformation
    }
}
