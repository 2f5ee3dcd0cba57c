/*
 * Declares the asynchronous lifecycle of a DeviceSession. Create and update take and return the
 * session object, while verify and delete work from its integer id.
 */
using System.Threading.Tasks;
using GalbeRio.Common.Models;
using GalbeRio.Client.Services;

namespace GalbeRio.Client.Interfaces
{
    public interface IDeviceSessionService
    {
        Task<DeviceSession> CreateDeviceSession(DeviceSession deviceSession);

        Task<DeviceSession> UpdateDeviceSession(DeviceSession deviceSession);

        Task<VerifyDeviceSessionResponse> VerifyDeviceSession(int deviceSessionId);

        Task DeleteDeviceSession(int deviceSessionId);
    }
}
