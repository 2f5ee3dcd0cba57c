namespace GalbeRio.ViewModels
{
	/// <summary>
	/// My schedule page request type.
	/// </summary>
	public enum MySchedulePageRequestType
	{
		/// <summary>
		/// LoadingData is 0 and is the default for an unset request.
		/// </summary>
		LoadingData,
		ConfirmingAllSchedule,
		ConformASchedule
	}
}
