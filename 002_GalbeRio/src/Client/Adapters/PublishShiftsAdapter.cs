/*
 * Converts a publish-shift request into a by-person publish request. It copies the location, the
 * delivery flags, the time range, the week and the shift ids.
 */
using GalbeRio.Common.Models;

namespace GalbeRio.Client.Adapters
{
    public static class PublishShiftsAdapter
    {
        public static PublishByPersonRequestModel MapByPersonRequest(PublishShiftRequestModel model)
        {
            var request = new PublishByPersonRequestModel();

            request.LocationId = model.LocationId;
            request.IsMultipleLocation = model.IsMultipleLocation;
            request.IsEmail = model.IsEmail;
            request.IsMobileNotification = model.IsMobileNotification;
            request.IsMobileSMS = model.IsMobileSMS;

            request.StartTime = model.StartTime;
            request.EndTime = model.EndTime;
            request.PublishedWeek = model.PublishedWeek;
            // PublishType is fixed at 1, the same value the schedule adapter uses for its publish
            // details. Ids is carried over as ScheduleShiftIds.
            request.PublishType = 1;
            request.ScheduleShiftIds = model.Ids;

            request.SkillMatchOverrideRequest = model.SkillMatchOverrideRequest;

            return request;
        }
    }
}
