namespace GalbeRio.Views.Common.CustomerSite
{
	/// <summary>
	/// Customer site destination.
	/// </summary>
	public enum CustomerSiteDestination
	{
		/// <summary>
		/// AddIncident is 0, which makes it the default destination.
		/// </summary>
		AddIncident,
		ViewIncident,
        SignOnRegister
    }
}
