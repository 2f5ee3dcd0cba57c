namespace GalbeRio.Interfaces
{
	using System.Threading.Tasks;
	using GalbeRio.Common.Models;

	/// <summary>
    /// Apple push notification token service.
    /// </summary>
    public interface IPushNotifcationTokenService
    {
        /// <summary>
        /// Get push notification model details.
        /// </summary>
		/// <returns>The push notification model details.</returns>
		Task<DeviceRegistrationModel> GetPushNotificationDetails();
    }
}
