/*
 * Checks with the server whether the stored device session still exists, and when the server
 * reports it missing, broadcasts a session-expired message through MessagingCenter. A shared busy
 * flag on UserDefaultsManager.DeviceSession stops overlapping calls from starting a second
 * verification while one is pending.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using static GalbeRio.Common.Constants;
using GalbeRio.Helpers;

namespace GalbeRio.Client.Services
{
    public class MiddleManService : IMiddleManService
    {
        private readonly IDeviceSessionService _deviceSessionService;
        public MiddleManService()
        {
            _deviceSessionService = DependencyService.Get<IDeviceSessionService>();
        }

        public async Task RequestMiddleManService()
        {
            // A call that arrives while another verification is pending returns at once. This
            // check sits outside the try, so the finally block cannot clear the other call's flag.
            if (UserDefaultsManager.DeviceSession.IsDeviceSessionRequestBusy)
            {
                return;
            }

            try
            {
                if (!UserDefaultsManager.DeviceSession.HasDeviceSession() || UserDefaultsManager.IsBypassAccount())
                {
                    return;
                }

                if (!UserDefaultsManager.IsOnMainPage)
                {
                    return;
                }

                // The flag is set only after every guard passes. The finally block clears it on
                // each exit from the try, including the early returns and a swallowed exception.
                UserDefaultsManager.DeviceSession.IsDeviceSessionRequestBusy = true;
                var verifyDeviceSessionResponse = await _deviceSessionService.VerifyDeviceSession(UserDefaultsManager.DeviceSession.Id.Value);
                if (verifyDeviceSessionResponse == null)
                {
                    return;
                }

                // Only NotExisting triggers the message; a null response or any other result code
                // ends quietly.
                if (verifyDeviceSessionResponse.ResultCode == VerifyDeviceSessionResultCode.NotExisting)
                {
                    MessagingCenter.Send<object>(this, MessagingCenterKey.DeviceSessionExpired.ToString());
                }
            }
            catch (Exception)
            {
                UserDefaultsManager.DeviceSession.IsDeviceSessionRequestBusy = false;
                return;
            }
            finally
            {
                UserDefaultsManager.DeviceSession.IsDeviceSessionRequestBusy = false;
            }
        }
    }
}
