namespace GalbeRio.ViewModels.ManagerSchedule
{
	/// <summary>
	/// Manager update manager publish shifts page request type.
	/// </summary>
	public enum ManagerUpdateManagerPublishShiftsPageRequestType
	{
		/// <summary>
		/// LoadEmployeeList is 0 and PublishShift is 1. Inserting a member shifts the later values.
		/// </summary>
		LoadEmployeeList,
		PublishShift
	}
}
