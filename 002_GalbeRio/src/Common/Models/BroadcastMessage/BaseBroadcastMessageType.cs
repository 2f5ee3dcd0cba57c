namespace GalbeRio.Common.Models.BroadcastMessage
{
    /// <summary>
    /// The base broadcast message type.
    /// </summary>
    public enum BaseBroadcastMessageType
    {
        /// <summary>
        /// The base broadcast message type is inbox.
        /// </summary>
        Inbox,

        /// <summary>
        /// The base broadcast message type is outbox.
        /// </summary>
        Outbox
    }
}
