namespace GalbeRio.Client
{
    /// <summary>
    /// Server Environment
    /// </summary>
    public enum ServerEnum
    {
        /// <summary>
        /// None means no server region has been chosen yet.
        /// </summary>
        None,
        Au,
        Uk,
        Development,
        Prod
    }
}
