namespace GalbeRio.ViewModels.ManagerSchedule
{
	/// <summary>
	/// Shift sharing request type.
	/// </summary>
	public enum ShiftSharingRequestType
	{
		/// <summary>
		/// The members are load and send pairs for subcontractor, then customer, with values 0 to
		/// 3.
		/// </summary>
		LoadShiftToShareToSubcontractor,
		LoadShiftToShareToCustomer,
		SendShiftToSubcontractor,
		SendShiftToCustomer
	}
}
