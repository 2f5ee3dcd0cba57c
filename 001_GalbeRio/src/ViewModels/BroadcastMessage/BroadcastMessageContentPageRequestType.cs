namespace GalbeRio.ViewModels.BroadcastMessage
{
	/// <summary>
	/// Broadcast message content page request type.
	/// </summary>
	public enum BroadcastMessageContentPageRequestType
	{
		/// <summary>
		/// The implicit values are 0 and 1, so a default-initialised field reads as ConfirmMessage.
		/// </summary>
		ConfirmMessage,
		DeleteMessage
	}
}
