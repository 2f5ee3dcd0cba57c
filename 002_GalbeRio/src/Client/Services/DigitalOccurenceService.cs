/*
 * Fetches and updates digital occurrence records over HTTP. Each read builds a query of string
 * pairs, resolves a named endpoint and fills its URL placeholder with the company id, then calls
 * the base service's send helper. The list calls page forward with direction "next" and the shared
 * page size. The cursor is the last seen entry's id and, where sent, its creation time. The PDF
 * call returns the raw response body as a stream instead of a deserialized model.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;

using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Common.Interfaces;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.DigitalOccurence;

using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Services;
using GalbeRio.Common;
using GalbeRio.Helpers;

namespace GalbeRio.Client.Services
{
    public class DigitalOccurenceService : BaseService, IDigitalOccurenceService
    {
        /// <summary>
        /// Lists occurrence logs for one employee in a date range, optionally narrowed by site,
        /// customer and creator. referenceDateCreated and referenceId form the cursor taken from
        /// the last entry of the previous page.
        /// </summary>
        public async Task<List<DigitalOccurenceLog>> GetDigitalOccurenceLogs(int employeeId, int companyId, DateTime? referenceDateCreated, int? referenceId, DateTime startDate, DateTime endDate, int? siteId, int? customerId, int? creatorEmployeeId)
        {
            // Nullable ints and DateTimes format as an empty string when they have no value.
            // ReferenceDateTime keeps its fractional seconds, like the incident report cursor.
            var arguments = new[]{
                new KeyValuePair<string, string>("employeeId", employeeId.ToString()),
                new KeyValuePair<string, string>("companyId", companyId.ToString()),
                new KeyValuePair<string, string>("startDate", startDate.ToString(Constants.DEFAULT_DATE_REQUEST)),
                new KeyValuePair<string, string>("endDate", endDate.ToString(Constants.DEFAULT_DATE_REQUEST)),
                new KeyValuePair<string, string>("siteId", siteId.ToString()),
                new KeyValuePair<string, string>("customerId", customerId.ToString()),
                new KeyValuePair<string, string>("CreatorEmployeeId", creatorEmployeeId.ToString()),
                new KeyValuePair<string, string>("ReferenceDateTime", referenceDateCreated?.ToString(Constants.PRECISE_DATE_TIME_REQUEST_FORMAT, CultureInfo.InvariantCulture) ?? string.Empty),
                new KeyValuePair<string, string>("ReferenceId", referenceId.ToString()),
                new KeyValuePair<string, string>("direction", "next"),
                new KeyValuePair<string, string>("limit", Constants.PAGINATION_PAGE_SIZE.ToString())
            };

            var getDigital = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.GetDigitalOccurenceLogs);
            // The endpoint URL is used as a format string whose {0} placeholder receives the
            // company id, the same value also sent in the query.
            getDigital.URL = string.Format(getDigital.URL, companyId.ToString());

            return await CustomSendAsync<List<DigitalOccurenceLog>>(getDigital, queryStringParameters: arguments); 
        }

        /// <summary>
        /// Posts the show-to-customer change. The company comes from the signed-in user, not from
        /// the request, and the response body is not returned to the caller.
        /// </summary>
        public async Task UpdateShowToCustomerStatus(DigitalOccurenceShowToCustomer request)
        {
            var update = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.UpdateDigitalOccurenceShowToCustomer);
            update.URL = string.Format(update.URL, UserDefaultsManager.CurrentUserCompanyId.ToString());
            await CustomSendAsync<DigitalOccurenceLog>(update, bodyRequest: request); 
        }
        
        /// <summary>
        /// Here referenceId is a plain int, so it is always sent, unlike in the list calls. The
        /// last listed entry's time is the cursor for the next page, empty for the first.
        /// </summary>
        public async Task<List<DigitalOccurrenceSiteLogDetail>> GetDigitalOccurenceDetails(int employeeId, int companyId, int referenceId, DateTime startDate, DateTime endDate, int? siteId, DateTime? referenceDateCreated)
        {
            // Filters only by site, with no customer or creator values.
            var arguments = new[]{
                new KeyValuePair<string, string>("employeeId", employeeId.ToString()),
                new KeyValuePair<string, string>("companyId", companyId.ToString()),
                new KeyValuePair<string, string>("startDate", startDate.ToString(Constants.DEFAULT_DATE_REQUEST)),
                new KeyValuePair<string, string>("endDate", endDate.ToString(Constants.DEFAULT_DATE_REQUEST)),
                new KeyValuePair<string, string>("siteId", siteId.ToString()),
                new KeyValuePair<string, string>("ReferenceDateTime", referenceDateCreated?.ToString(Constants.PRECISE_DATE_TIME_REQUEST_FORMAT, CultureInfo.InvariantCulture) ?? string.Empty),
                new KeyValuePair<string, string>("ReferenceId", referenceId.ToString()),
                new KeyValuePair<string, string>("direction", "next"),
                new KeyValuePair<string, string>("limit", Constants.PAGINATION_PAGE_SIZE.ToString())
            };

            var details = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.GetDigitalOccurenceDetails);
            details.URL = string.Format(details.URL, companyId.ToString());

            return await CustomSendAsync<List<DigitalOccurrenceSiteLogDetail>>(details, queryStringParameters: arguments);
        }

        /// <summary>
        /// Downloads one occurrence as a PDF. The employee id in the query is the signed-in user's,
        /// not a parameter.
        /// </summary>
        public async Task<System.IO.Stream> GetDigitalOccurrencePDF(int companyId, int id)
        {
            var arguments = new[]{
                new KeyValuePair<string, string>("id", id.ToString()),
                new KeyValuePair<string, string>("companyId", companyId.ToString()),
                new KeyValuePair<string, string>("employeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString())
            };

            var pdf = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.GetDigitalOccurencePDF);
            pdf.URL = string.Format(pdf.URL, companyId.ToString());
            var result = await CustomSendAsync(pdf, queryStringParameters: arguments);
            // Hands the response content stream to the caller to read.
            return await result.Content.ReadAsStreamAsync();
        }

        /// <summary>
        /// Site-level variant that pages only by referenceId and sends no creator or reference
        /// time. Its employee key is spelled in lower case as employeeid.
        /// </summary>
        public async Task<List<DigitalOccurenceLog>> GetSiteDigitalOccurenceLogs(int employeeid, int companyId, DateTime? referenceDateCreated, int? referenceId, DateTime startDate, DateTime endDate, int? siteId, int? customerId)
        {
            var arguments = new[]{
                new KeyValuePair<string, string>("companyId", companyId.ToString()),
                new KeyValuePair<string, string>("employeeid", employeeid.ToString()),
                new KeyValuePair<string, string>("startDate", startDate.ToString(Constants.DEFAULT_DATE_REQUEST)),
                new KeyValuePair<string, string>("endDate", endDate.ToString(Constants.DEFAULT_DATE_REQUEST)),
                new KeyValuePair<string, string>("siteId", siteId.ToString()),
                new KeyValuePair<string, string>("ReferenceId", referenceId.ToString()),
                new KeyValuePair<string, string>("direction", "next"),
                new KeyValuePair<string, string>("limit", Constants.PAGINATION_PAGE_SIZE.ToString())
            };

            // Although the endpoint name says details, the result is deserialized as a list of
            // occurrence logs.
            var siteDetails = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.GetSiteDigitalOccurenceDetails);
            siteDetails.URL = string.Format(siteDetails.URL, companyId.ToString());

            return await CustomSendAsync<List<DigitalOccurenceLog>>(siteDetails, queryStringParameters: arguments);
        }
    }
}
