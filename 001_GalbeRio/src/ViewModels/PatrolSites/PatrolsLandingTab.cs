namespace GalbeRio.ViewModels.PatrolSites
{
	/// <summary>
	/// Patrols landing tab.
	/// </summary>
	public enum PatrolsLandingTab
	{
		/// <summary>
		/// RunsheetList is 0, so an unset tab value reads as the runsheet list.
		/// </summary>
		RunsheetList,
		CurrentRunsheet,
		PatrolSites
	}
}
