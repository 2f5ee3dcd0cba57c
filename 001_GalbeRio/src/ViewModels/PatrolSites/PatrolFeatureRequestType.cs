namespace GalbeRio.ViewModels.PatrolSites
{
	/// <summary>
	/// Patrol feature request type.
	/// </summary>
	public enum PatrolFeatureRequestType
	{
		/// <summary>
		/// SuccessAnimation is 0 and is the default, and the values run 0 to 3.
		/// </summary>
		SuccessAnimation,
		GettingDetails,
		StartPatrolActivity,
		EndPatrolActivity
	}
}
