/*
 * Sends a request to create a recurring draft invoice from published shift ids and the current
 * user's company and employee ids, with the company id placed into the endpoint URL, and reports
 * whether the HTTP status was successful.
 */
using System;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using GalbeRio.Client.Models.RecurringInvoice;
using GalbeRio.Helpers;
namespace GalbeRio.Client.Services
{
    public class RecurringInvoiceService : BaseService, IRecurringInvoiceService
    {
        public async Task<bool> CreateRecurringDraftInvoiceRequest(List<int> publishedShiftIds)
        {
            var request = new CreateRecurringDraftInvoiceRequestDTO(publishedShiftIds,UserDefaultsManager.CurrentUserCompanyId, UserDefaultsManager.CurrentUserEmployeeId);
            var endpoint = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.CreateRecurringDraftInvoice);
            // The endpoint URL is a format template whose placeholder takes the current company
            // id.
            endpoint.URL = string.Format(endpoint.URL, UserDefaultsManager.CurrentUserCompanyId.ToString());
            var response = await CustomSendAsync(endpoint: endpoint, bodyRequest: request);
            // Only the status code is used, so a failed call returns false without details from
            // the response body.
            return response.IsSuccessStatusCode;
        }
    }
}
