/*
 * Wraps the server calls that create, update, verify and delete a device session, each going
 * through the BaseService send helpers with its endpoint taken from EndpointName.FirstEndpoints.
 * Create and update pass null parameters and the session object as the payload. Verify and delete
 * send only ids as query parameters.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;

namespace GalbeRio.Client.Services
{
    /// <summary>
    /// Result type of VerifyDeviceSession; ResultCode is nullable, so callers must handle a
    /// response that carries no code.
    /// </summary>
    public class VerifyDeviceSessionResponse
    {
        public VerifyDeviceSessionResultCode? ResultCode { get; set; }
    }

    public class DeviceSessionService : BaseService, Interfaces.IDeviceSessionService
    {
        public async Task<DeviceSession> CreateDeviceSession(DeviceSession deviceSession)
        {
            return await CustomSendAsync<DeviceSession>(EndpointName.FirstEndpoints.CreateDeviceSession, null, deviceSession);
        }

        public async Task<DeviceSession> UpdateDeviceSession(DeviceSession deviceSession)
        {
            return await CustomSendAsync<DeviceSession>(EndpointName.FirstEndpoints.UpdateDeviceSession, null, deviceSession);
        }

        public async Task<VerifyDeviceSessionResponse> VerifyDeviceSession(int deviceSessionId)
        {
            // The employee id comes from the current user's stored defaults, so this method always
            // verifies the session for that user.
            var requestParams = new[] { new KeyValuePair<string, string>("DeviceSessionId", deviceSessionId.ToString()), new KeyValuePair<string, string>("EmployeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()) };

            return await CustomSendAsync<VerifyDeviceSessionResponse>(EndpointName.FirstEndpoints.VerifyDeviceSession, requestParams);
        }

        public async Task DeleteDeviceSession(int deviceSessionId)
        {
            var requestParams = new[] { new KeyValuePair<string, string>("DeviceSessionId", deviceSessionId.ToString())};

            // The response is awaited but not inspected here, and nothing is returned to the
            // caller.
            await CustomSendAsync(EndpointName.FirstEndpoints.DeleteDeviceSession, requestParams);
        }
    }
}
