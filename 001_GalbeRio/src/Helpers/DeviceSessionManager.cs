using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.Interfaces;
using GalbeRio.Common.Models;

namespace GalbeRio.Helpers
{
    /// <summary>
    /// Keeps the server's record of this device's sign-in, whose id is stored in
    /// UserDefaultsManager.DeviceSession.
    /// </summary>
    public class DeviceSessionManager
    {
        private readonly IDeviceSessionService _deviceSessionService;

        public DeviceSessionManager(IDeviceSessionService deviceSessionService)
        {
            _deviceSessionService = deviceSessionService;
        }

        /// <summary>
        /// Updates the stored session when there is one, else creates it, and stores the id the
        /// server returns. A null answer leaves the stored id as it was.
        /// </summary>
        public async Task CreateOrUpdateAndSaveDeviceSession()
        {
            var deviceSession = new DeviceSession
            {
                EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                DeviceId = DependencyService.Get<IDeviceController>().GetIdentifier(),
                DeviceName = DeviceInfo.Name,
                AppName = typeof(App).Assembly.GetName().Name,
                Platform = DeviceInfo.Platform.ToString(),
                Version = AppInfo.VersionString,
                LastLoginDateTime = DateTime.Now
            };

            DeviceSession savedDeviceSession;
            if (UserDefaultsManager.DeviceSession.HasDeviceSession())
            {
                deviceSession.Id = UserDefaultsManager.DeviceSession.Id.Value;
                savedDeviceSession = await _deviceSessionService.UpdateDeviceSession(deviceSession);
            }
            else
            {
                savedDeviceSession = await _deviceSessionService.CreateDeviceSession(deviceSession);
            }

            if (savedDeviceSession != null && savedDeviceSession.Id > 0)
            {
                UserDefaultsManager.DeviceSession.Id = savedDeviceSession.Id;
            }
        }

        /// <summary>
        /// Ends the session on the server and forgets its id.
        /// </summary>
        public async Task DeleteDeviceSession(int deviceSessionId)
        {
            await _deviceSessionService.DeleteDeviceSession(deviceSessionId);
            UserDefaultsManager.DeviceSession.Id = null;
        }
    }
}
