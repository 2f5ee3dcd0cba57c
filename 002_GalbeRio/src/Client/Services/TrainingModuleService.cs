/*
 * Fetches one page of training videos, sending the page number, the shared PAGINATION_PAGE_SIZE
 * and isActiveOnly as "True" as query parameters, and returns the server's pagination wrapper.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Common.Models;
using GalbeRio.Client.BaseHttpClient;
using APIVersion1 = GalbeRio.Client.BaseHttpClient.APIVersion1;

namespace GalbeRio.Client.Services
{
    public class TrainingModuleService : BaseService, Interfaces.ITrainingModuleService
    {
        public async Task<APIVersion1.Pagination<TrainingVideo>> GetTrainingVideoList(int currentPage)
        {
            // Only currentPage varies per call; the page size and the active-only filter are fixed
            // here.
            var requestParams = new[] { new KeyValuePair<string, string>("currentPage", currentPage.ToString()), new KeyValuePair<string, string>("pageSize", GalbeRio.Common.Constants.PAGINATION_PAGE_SIZE.ToString()), new KeyValuePair<string, string>("isActiveOnly", true.ToString()) };

            return await CustomSendAsync<APIVersion1.Pagination<TrainingVideo>>(EndpointName.FirstEndpoints.GetTrainingVideoList, requestParams);
        }
    }
}
