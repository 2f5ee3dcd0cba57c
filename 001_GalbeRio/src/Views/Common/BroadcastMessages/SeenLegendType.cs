namespace GalbeRio.Views.Common.BroadcastMessages
{
    /// <summary>
    /// Seen legend type.
    /// </summary>
    public enum SeenLegendType
    {
        /// <summary>
        /// NotSeen is 0, so an unset value reads as not seen. None comes last, at 2.
        /// </summary>
        NotSeen,
		Seen,
		None
    }
}
