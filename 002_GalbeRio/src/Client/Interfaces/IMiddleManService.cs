/*
 * Declares a single awaited request that returns no value to its caller.
 */
using System.Threading.Tasks;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.Models;

namespace GalbeRio.Client.Interfaces
{
    public interface IMiddleManService
    {
        Task RequestMiddleManService();
    }
}
