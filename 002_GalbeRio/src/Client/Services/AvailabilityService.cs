/*
 * Fetches and updates availability through the inherited CustomSendAsync, sending each request
 * model as the body; the read uses the untyped overload and parses the JSON response itself.
 */
using System.Net.Http;
using System.Threading.Tasks;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using Newtonsoft.Json;

namespace GalbeRio.Client.Services
{
    public class AvailabilityService : BaseService, IAvailabilityService
    {
        public async Task<AvailabilitiesModel> GetAvailability(PeriodRequestModel periodRequestModel)
        {
            HttpResponseMessage response = await CustomSendAsync(endpointId: EndpointName.FirstEndpoints.GetAvailability, bodyRequest: periodRequestModel);
            var result = JsonConvert.DeserializeObject<AvailabilitiesModel>(response.Content.ReadAsStringAsync().Result);
            // The body is parsed whatever the status, but only an exact 200 returns it; any other
            // code, even 201 or 204, gives a new empty model.
            return (int)response.StatusCode == 200 ? result : new AvailabilitiesModel();
        }

        public async Task UpdateAvailability(UpdateAvailabilityRequestModel updateAvailabilityRequestModel)
        {
            // The response is discarded, so callers learn nothing of the outcome from this method.
            await CustomSendAsync(endpointId: EndpointName.FirstEndpoints.UpdateAvailability, bodyRequest: updateAvailabilityRequestModel);
        }
    }
}
