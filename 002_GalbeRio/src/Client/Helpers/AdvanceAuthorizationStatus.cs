namespace GalbeRio.Client.Helpers
{
    /// <summary>
    /// Advance Authorization Status indicator
    /// </summary>
    public enum AdvanceAuthorizationStatus
    {
        /// <summary>
		/// doens't exist token and refresh token
		/// </summary>
        NotExist,
        /// <summary>
        /// Refresh Token Expired
        /// </summary>
        Expired,
        /// <summary>
        /// Tokens are valid
        /// </summary>
        Valid
    }
}
