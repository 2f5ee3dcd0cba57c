namespace GalbeRio.ViewModels
{
	/// <summary>
	/// Request type.
	/// </summary>
	public enum RequestType
	{
		/// <summary>
		/// Other enums named RequestType exist under ManagerSchedule and OfferedShifts, so qualify
		/// the namespace when more than one is in scope.
		/// </summary>
		GettingEmployees,
		SendingBroadcastMessage
	}
}
