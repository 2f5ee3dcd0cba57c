/*
 * Declares shift publishing calls: per-person publish details for a location and time window, a V2
 * variant that also takes a company id, the publish request itself, and overtime approval with a
 * password.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Common.Models;
using MobilePublishShiftModel = GalbeRio.Client.Models.PublishShiftResponse;

namespace GalbeRio.Client.Interfaces
{
    public interface IPublishShiftsService
    {
        Task<List<PublishByPersonDetailsModel>> GetPublishByPersonDetails(int locationId, DateTime startTime, DateTime endTime);

        Task<List<PublishByPersonDetailsModel>> GetV2PublishByPersonDetails(int locationId, int companyId, DateTime startTime, DateTime endTime);

        /// <summary>
        /// Returns the client-side PublishShiftResponse, the same type that the
        /// MobilePublishShiftModel alias names.
        /// </summary>
        Task<GalbeRio.Client.Models.PublishShiftResponse> PublishShifts(PublishShiftRequestModel request);

        Task<OvertimePublishApprovalResponse> ApproveOvertimeShift(string password, int currentUserCompanyId);
    }
}
