namespace GalbeRio.Client.Models.PatrolSites
{
    /// <summary>
    /// Holds the patrol site contact types.
    /// </summary>
    public enum PatrolSiteContactType
    {
        /// <summary>
        /// Holds the patrol site alarm contact type.
        /// </summary>
        Alarm = 1,

        /// <summary>
        /// Holds the patrol site monitoring contact type.
        /// </summary>
        Monitoring = 2,

        /// <summary>
        /// Holds the patrol site call out contact type.
        /// </summary>
        CallOut = 3
    }
}
