namespace GalbeRio.ViewModels.Roster
{
	/// <summary>
	/// My roster request type.
	/// </summary>
	public enum MyRosterRequestType
	{
		/// <summary>
		/// The values run 0 to 5 in declared order, and GettingSingleShift is the default.
		/// </summary>
		GettingSingleShift,
		GettingInformation,
		ConfirmShift,
		RejectShift,
		ConfirmAllShift,
		AddNotes
	}
}
