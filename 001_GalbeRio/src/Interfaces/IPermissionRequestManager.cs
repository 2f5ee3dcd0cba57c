namespace GalbeRio.Interfaces
{
	using System.Threading.Tasks;

    /// <summary>
    /// Permission request manager.
    /// </summary>
    public interface IPermissionRequestManager
    {
        /// <summary>
        /// Request tracking authorization.
        /// </summary>
		/// <returns>The async task.</returns>
		Task RequestTrackingAuthorization();

        /// <summary>
        /// Gets tracking authorization.
        /// </summary>
        /// <returns>The tracker authorization status.</returns>
        bool? GetTrackingAutorizationStatus();
    }
}
