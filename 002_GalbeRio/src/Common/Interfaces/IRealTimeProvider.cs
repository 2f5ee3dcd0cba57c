/*
 * Declares building a real-time connection from a URL and an access token, returning a bool.
 */
using System.Threading.Tasks;

namespace GalbeRio.Common.Interfaces
{
    public interface IRealTimeProvider
    {
        Task<bool> BuildConnection(string URL, string accessToken);
    }
}
