namespace GalbeRio.Views.Employee.Availability.LeaveRequest
{
	/// <summary>
	/// Leave detail request type.
	/// </summary>
	public enum LeaveDetailRequestType
	{
		/// <summary>
		/// LoadingDetails is 0 and UploadingDetails is 1, in declared order.
		/// </summary>
		LoadingDetails,
		UploadingDetails
	}
}
