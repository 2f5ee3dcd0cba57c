/*
 * Asks the server for the newest app version for the running platform and returns the response
 * body as text, whatever the status.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.Services;

namespace GalbeRio.Client
{
    public class ApplicationVersionService : BaseService, IApplicationVersionService
    {
        #region Public Methods

        public async Task<string> GetLatestApplicationVersion()
        {
            var endpoint = Endpoints.GetEndPoint(EndpointName.FirstEndpoints.GetLatestApplicationVersion);
            // Fills the URL placeholder with "iOS" on iOS and "Android" on every other platform.
            endpoint.URL = string.Format(endpoint.URL, Device.RuntimePlatform == Device.iOS ? "iOS" : "Android");
            var response = await CustomSendAsync(endpoint, null);

            return await response.Content.ReadAsStringAsync();
        }

        #endregion
    }
}
