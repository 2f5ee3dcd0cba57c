/*
 * Manages runsheet sessions for the signed-in user. Every call fills the endpoint URL's
 * placeholders with the current company id and employee id from UserDefaultsManager, plus the
 * session id when ending, then sends through the base service. A session is started from a
 * template and an optional site and later ended by id, which marks it Completed. The active
 * session is found by filtering on InProgress status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.Helpers;
using GalbeRio.Client.Interfaces;
using GalbeRio.Helpers;
using GalbeRio.Common;
using GalbeRio.Common.Interfaces;
using GalbeRio.Common.Models.DigitalOccurence;
using GalbeRio.Common.Models.Runsheet;

namespace GalbeRio.Client.Services
{
    public class RunsheetService : BaseService, IRunsheetService
    {
        /// <summary>
        /// Returns the first in-progress session, or null when the server returns null or an empty
        /// list.
        /// </summary>
        public async Task<RunsheetSession> GetActiveRunsheet()
        {
            var arguments = new[]{ new KeyValuePair<string, string>("Status", "InProgress")};

            var activeRunsheetEndpoint = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.GetActiveRunsheet);
            activeRunsheetEndpoint.URL = string.Format(activeRunsheetEndpoint.URL, UserDefaultsManager.CurrentUserCompanyId.ToString(), UserDefaultsManager.CurrentUserEmployeeId.ToString());

            var result = await CustomSendAsync<List<RunsheetSession>>(activeRunsheetEndpoint, queryStringParameters: arguments);

            return result?.FirstOrDefault();
        }

        /// <summary>
        /// searchKey is sent as SearchText unchanged, so a null key becomes a null query value.
        /// </summary>
        public async Task<List<RunsheetSession>> GetRunsheets(string searchKey)
        {
            // Current local time truncated to whole seconds, sent alongside the search text as the
            // DateTime query value.
            var now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);

            var arguments = new[]{
                new KeyValuePair<string, string>("SearchText", searchKey),
                new KeyValuePair<string , string>("DateTime", now.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_REQUEST_FORMAT))
            };

            var runsheetsEndpoint = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.GetRunsheetsForTheDay);
            runsheetsEndpoint.URL = string.Format(runsheetsEndpoint.URL, UserDefaultsManager.CurrentUserCompanyId.ToString(), UserDefaultsManager.CurrentUserEmployeeId.ToString());
            var result = await CustomSendAsync<List<RunsheetSession>>(runsheetsEndpoint, queryStringParameters: arguments);

            return result;
        }

        public async Task<RunsheetSession> StartRunsheetSession(int runsheetTemplateId, int? siteId)
        {
            // The start time comes from the device clock, truncated to whole seconds, and travels
            // in the request body with the template and optional site.
            var now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);

            var postEP = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.StartRunsheetSession);
            postEP.URL = string.Format(postEP.URL, UserDefaultsManager.CurrentUserCompanyId.ToString(), UserDefaultsManager.CurrentUserEmployeeId.ToString());
            var request = new StartRunsheetRequest()
            {
                DateTime = now,
                SiteId = siteId,
                RunsheetTemplateId = runsheetTemplateId
            };

            var result = await CustomSendAsync<RunsheetSession>(postEP, bodyRequest: request);

            return result;
        }

		public async Task<RunsheetSession> EndRunsheetSession(int runsheetSessionId)
		{
			var postEP = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.EndRunsheetSession);
			// This URL takes three placeholders: company, employee, then the session being closed.
			postEP.URL = string.Format(postEP.URL, UserDefaultsManager.CurrentUserCompanyId.ToString(), UserDefaultsManager.CurrentUserEmployeeId.ToString(), runsheetSessionId.ToString());

			// Ending a session is an update that sets its status to Completed and records the
			// signed-in user as the updater.
			var request = new UpdateRunsheetSessionRequest()
			{
				Status = "Completed",
				UpdatedByEmployeeId = UserDefaultsManager.CurrentUserEmployeeId
			};

			var result = await CustomSendAsync<RunsheetSession>(postEP, bodyRequest: request);

			return result;
		}
    }
}
