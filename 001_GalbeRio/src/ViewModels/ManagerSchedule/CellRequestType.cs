namespace GalbeRio.ViewModels.ManagerSchedule
{
	/// <summary>
	/// Cell request type.
	/// </summary>
	public enum CellRequestType
	{
		/// <summary>
		/// SharedShiftContext is 0, the value an uninitialised field holds.
		/// </summary>
		SharedShiftContext,
		ShiftContext
	}
}
