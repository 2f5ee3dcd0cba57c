/*
 * Declares one synchronous check of whether the network is reachable.
 */
namespace GalbeRio.Common.DependencyService
{
    public interface IDeviceState
    {
        bool IsNetworkReachable();
    }
}
