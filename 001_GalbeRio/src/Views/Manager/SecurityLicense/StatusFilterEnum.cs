namespace GalbeRio.Views.Manager.SecurityLicense
{
    /// <summary>
    /// Displays the status of the user security licenses
    /// </summary>
    public enum StatusFilterEnum
    {
        /// <summary>
        /// All security licences
        /// </summary>
        AllStatus = 1,

        /// <summary>
        /// No security licences
        /// </summary>
        NoLicence,

        /// <summary>
        /// Invalid security licences
        /// </summary>
        Invalid,

        /// <summary>
        /// Current security licences
        /// </summary>
        Current,

        /// <summary>
        /// Critical security licences
        /// </summary>
        Critical,

        /// <summary>
        /// Cancelled security licences
        /// </summary>
        Cancelled,

        /// <summary>
        /// Surrendered security licences
        /// </summary>
        Surrendered,

        /// <summary>
        /// Expired security licences
        /// </summary>
        Expired,

        /// <summary>
        /// Suspended security licences
        /// </summary>
        Suspended,

        /// <summary>
        /// Revoked security licences
        /// </summary>
        Revoked,

        /// <summary>
        /// Active security licences
        /// </summary>
        Active,
    }
}
