namespace GalbeRio.Views.Common.OfferedShifts
{
	/// <summary>
	/// Request type.
	/// </summary>
	public enum RequestType
	{
		/// <summary>
		/// GetOfferedShifts is 0. Other RequestType enums exist, so qualify this one by its
		/// namespace.
		/// </summary>
		GetOfferedShifts,
		AcceptOfferedShifts,
		RejectOfferedShifts
	}
}
