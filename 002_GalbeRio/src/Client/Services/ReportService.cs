/*
 * Fetches time-sheet report data for one position and date range. GetTimeSheetReport returns typed
 * rows built from query parameters. GetTimeSheetReportPDF posts a fixed-shape request body and
 * hands back the raw response stream. The PDF call also reads the company id from the current
 * user's settings.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace GalbeRio.Client.Services
{
    using System.Collections.Generic;

    using GalbeRio.Client.Helpers;
    using GalbeRio.Client.Interfaces;

    using GalbeRio.Common;
    using GalbeRio.Common.Models;

    public class ReportService : BaseService, IReportService
    {
        public async Task<List<TimeClockEntryReportExport>> GetTimeSheetReport(int positionId, DateTime startDate, DateTime endDate)
        {
            // Both dates are formatted with the shared date-time request format constant, so the
            // server sees the same text layout as other date queries.
            KeyValuePair<string, string>[] parameters =
            {
                new KeyValuePair<string, string>("positionID", positionId.ToString()),
                new KeyValuePair<string, string>("startDate", startDate.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("endDate", endDate.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
            };

            var response = await CustomSendAsync<List<TimeClockEntryReportExport>>(GalbeRio.Client.BaseHttpClient.EndpointName.FirstEndpoints.GetTimeSheetReport, parameters);
            return response;
        }

        public async Task<Stream> GetTimeSheetReportPDF(int locationId, int positionId, DateTime startDate, DateTime endDate)
        {
            // The anonymous object is serialized as the request body. The single positionId is
            // wrapped in a one-element list, and DayName, ExportByGroup and TimeSheetEntryType are
            // fixed values rather than arguments.
            var paramsDef = new
            {
                CompanyId = GalbeRio.Helpers.UserDefaultsManager.CurrentUserCompanyId,
                LocationID = locationId,
                PositionIDs = new List<int> { positionId },
                StartTime = startDate,
                EndTime = endDate,
                DayName = string.Empty,
                ExportByGroup = false,
                TimeSheetEntryType = 1
            };

            var response = await CustomSendAsync(GalbeRio.Client.BaseHttpClient.EndpointName.FirstEndpoints.GetTimeSheetReportPdf, null, paramsDef);

            // Unlike the typed calls, this method checks the status itself and throws APIException
            // carrying the status code, so a caller never receives an error page as PDF bytes.
            if (!response.IsSuccessStatusCode)
            {
                throw new GalbeRio.Client.Helpers.APIException("Status Code : " + response.StatusCode.ToString());
            }

            // The content stream is returned unread, and the response object is not disposed in
            // this method.
            return await response.Content.ReadAsStreamAsync();
        }
    }
}
