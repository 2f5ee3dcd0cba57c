namespace GalbeRio.Views.Manager
{
    /// <summary>
    /// Location page type.
    /// </summary>
    public enum LocationPageType
    {
        /// <summary>
        /// Schedule is 0, TimeSheet is 1 and Customer is 2, so add new members at the end rather
        /// than inserting them.
        /// </summary>
        Schedule,
        TimeSheet,
        Customer
    }
}
