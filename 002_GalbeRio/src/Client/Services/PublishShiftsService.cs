/*
 * Wraps the shift-publishing endpoints: an overtime approval check by password, two ways of
 * loading the per-person shifts to publish for a customer and time window, and the publish call
 * itself. The load calls only send name/value pairs and read a list back. PublishShifts is the one
 * call that sends a body, which PublishShiftsAdapter builds from a PublishShiftRequestModel.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Client.Adapters;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;

namespace GalbeRio.Client.Services
{
    public class PublishShiftsService : BaseService, IPublishShiftsService
    {
        public async Task<OvertimePublishApprovalResponse> ApproveOvertimeShift(string password, int currentUserCompanyId)
        {
            // The password is passed exactly as given, with no local check. The company id comes
            // from the caller rather than from UserDefaultsManager.
            var req = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("Password", password),
                new KeyValuePair<string, string>("CompanyId", currentUserCompanyId.ToString())
            };

            return await CustomSendAsync<OvertimePublishApprovalResponse>(EndpointName.SecondEndpoints.GetOvertimePublishApproval, req);
        }

        public async Task<List<PublishByPersonDetailsModel>> GetPublishByPersonDetails(int locationId, DateTime startTime, DateTime endTime)
        {
            // locationId is sent under the CustomerId name. Both time bounds are formatted with
            // the shared request date constant, so start and end reach the endpoint in the same
            // text form.
            KeyValuePair<string, string>[] headers =
            {
                new KeyValuePair<string, string>("CustomerId", locationId.ToString()),
                new KeyValuePair<string, string>("StartTime", startTime.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("EndTime", endTime.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT))
            };

            return await CustomSendAsync<List<PublishByPersonDetailsModel>>(EndpointName.FirstEndpoints.GetPublishByPersonDetails, headers);
        }

        public async Task<List<PublishByPersonDetailsModel>> GetV2PublishByPersonDetails(int locationId, int companyId, DateTime startTime, DateTime endTime)
        {
            // The second version adds the company id and the current employee id and targets a
            // different endpoint. Unlike the first version, it passes false as a third argument to
            // CustomSendAsync.
            KeyValuePair<string, string>[] headers =
            {
                new KeyValuePair<string, string>("CustomerId", locationId.ToString()),
                new KeyValuePair<string, string>("CompanyId", companyId.ToString()),
                new KeyValuePair<string, string>("EmployeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()),
                new KeyValuePair<string, string>("StartTime", startTime.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("EndTime", endTime.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT))
            };

            return await CustomSendAsync<List<PublishByPersonDetailsModel>>(EndpointName.SecondEndpoints.GetShiftTobePublish, headers, false);
        }

        public async Task<PublishShiftResponse> PublishShifts(PublishShiftRequestModel request)
        {
            // No name/value pairs are sent here; the adapter's mapped model travels as the request
            // body.
            return await CustomSendAsync<PublishShiftResponse>(EndpointName.FirstEndpoints.PublishShifts, null, PublishShiftsAdapter.MapByPersonRequest(request));
        }
    }
}
