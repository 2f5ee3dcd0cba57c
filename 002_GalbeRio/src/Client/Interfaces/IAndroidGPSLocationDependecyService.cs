/*
 * Declares an awaitable location permission check that returns no result.
 */
using System.Threading.Tasks;

namespace GalbeRio.Client.Interfaces
{
    public interface IAndroidGPSLocationDependecyService
    {
        Task CheckLocationPermissionAsync();
    }
}
