namespace GalbeRio.ViewModels.ManagerSchedule
{
	/// <summary>
	/// Day note request type.
	/// </summary>
	public enum DayNoteRequestType
	{
		/// <summary>
		/// There is one member per day-note call, and the values run 0 to 3 in declared order.
		/// </summary>
		AddDayNote,
		UpdateDayNote,
		DeleteDayNote,
		FetchDayNotes
	}
}
