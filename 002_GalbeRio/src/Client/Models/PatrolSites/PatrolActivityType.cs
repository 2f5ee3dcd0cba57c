namespace GalbeRio.Client.Models.PatrolSites
{
    /// <summary>
    /// The patrol site activity type.
    /// </summary>
    public enum PatrolActivityType
    {
        /// <summary>
        /// The patrol activity type is IN.
        /// </summary>
        In,

        /// <summary>
        /// The patrol activity type is OUT.
        /// </summary>
        Out
    }
}
