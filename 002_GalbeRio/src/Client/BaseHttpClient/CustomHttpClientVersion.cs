namespace GalbeRio.Client.BaseHttpClient
{
    /// <summary>
    /// Compainted API versions
    /// </summary>
    public enum CustomHttpClientVersion
    {
        /// <summary>
        /// First Version of Api
        /// </summary>
        ApiVersion1,
        /// <summary>
        /// Second Version of Api
        /// </summary>
        ApiVersion2
    }
}
