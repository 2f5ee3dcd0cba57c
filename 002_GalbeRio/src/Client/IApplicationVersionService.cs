/*
 * Declares one asynchronous call that returns the latest application version as a string.
 */
using System.Net.Http;
using System.Threading.Tasks;
using GalbeRio.Common;
using static GalbeRio.Common.Constants;
using GalbeRio.Client.BaseHttpClient;
using ModernHttpClient;

namespace GalbeRio.Client
{
    public interface IApplicationVersionService
    {
        Task<string> GetLatestApplicationVersion();
    }
}
