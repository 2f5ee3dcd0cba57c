namespace GalbeRio.ViewModels
{
	/// <summary>
	/// Broadcast message type tab selected.
	/// </summary>
	public enum BroadcastMessageTypeTabSelected
	{
		/// <summary>
		/// Inbox is 0, so an unset selection means Inbox.
		/// </summary>
		Inbox,
		Outbox
	}
}
