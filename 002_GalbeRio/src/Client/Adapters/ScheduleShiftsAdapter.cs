/*
 * Turns schedule inputs into server request models. MapToScheduleRequest builds the shift save
 * payload. When the shift is already published, it also builds a by-person publish payload with
 * the chosen delivery channels. The private week helpers supply the shift's day offset from a
 * Sunday week start. The two Map overloads build a one-day window from midnight to 23:59:59,
 * falling back to today. Several results read DateTime.Now and so depend on the device clock.
 */
using System;
using System.Collections.Generic;
using GalbeRio.Common;
using GalbeRio.Common.Models;

namespace GalbeRio.Client.Adapters 
{
    public static class ScheduleShiftsAdapter
    {  
        #region privatemethod

        /// <summary>
        /// Snaps a date to its Sunday-based week start through the StartOfWeek extension. A null
        /// value uses the current local time instead.
        /// </summary>
        private static DateTime GetStartTime(DateTime? startTime)
        {
            if (startTime == null)
            {
                return DateTime.Now.StartOfWeek(DayOfWeek.Sunday);
            }

            return ((DateTime)startTime).StartOfWeek(DayOfWeek.Sunday);
        }

        /// <summary>
        /// Counts the days between the date and its week start, reading only the whole Days. If
        /// StartOfWeek returns the preceding Sunday, a Wednesday gives 3, and the range is 0 to 6.
        /// </summary>
        private static int GetDayIndex(DateTime selectedDate)
        {
            DateTime startOfWeekDate = GetStartTime(selectedDate);
            return (selectedDate - startOfWeekDate).Days;
        }

        #endregion


        public static MobileSaveScheduleRequest MapToScheduleRequest(ScheduleShiftInfoRequestModel model,bool isEmail, bool isMobileSMS, bool isNotif)
        {
            DateTime selectedDate = model.DateSelected;
            var employeeId = model.EmployeeId;
            var subcontractorId = model.SubcontractorId;

            // Zero is treated as "no employee" and sent as null rather than as id 0. The
            // subcontractor id below is handled the same way.
            if (employeeId == 0)
            {
                employeeId = null;
            }

            if (subcontractorId == 0)
            {
                subcontractorId = null;
            }

            // CreatedDatetime is the device's local time at the moment of mapping. DayIndex is
            // taken from DateSelected, not from StartTime.
            var scheduleShift = new SaveScheduleRequestModel()
            {
                Id = model.Id,
                PositionId = model.PositionId,
                LocationId = model.LocationId,
                EmployeeId = employeeId,
                SubcontractorId = subcontractorId,
                StartTime = model.StartTime,
                EndTime = model.EndTime,
                BreakMinutes = model.BreakMinutes,
                CreatedDatetime = DateTime.Now,
                DayIndex = GetDayIndex(selectedDate), 
                PublishedShiftId = model.PublishedShiftId,
                Notes = model.Notes,
                PositionNote = model.PositionNote,
                LongNotes = model.LongNotes,
                InternalNotes = model.InternalNotes,
                CustomerNote = model.CustomerNote,
                InvoiceNote = model.InvoiceNote,
                PONumber = model.PONumber,
                CanViewNotes = model.CanViewNotes,
                EndType = model.EndOption,
                ServiceId = model.ServiceId,
                PayGroupId = model.PayGroupId,
                RoleTemplateId = model.RoleTemplateId,
                SitePositionId =  model.SitePositionId
            };

            // For an unpublished shift publishDetails stays null, and the save request then
            // carries only the shift.
            PublishByPersonRequestModel publishDetails = null;
            if (model.PublishedShiftId != null)
            {
                // The publish window and the published week are both derived from the shift's
                // StartTime through the GetStartTime and GetEndTime extensions. IsMultipleLocation
                // is always false.
                publishDetails = new PublishByPersonRequestModel()
                {
                    LocationId = model.LocationId,
                    IsMultipleLocation = false,
                    IsEmail = isEmail,
                    IsMobileSMS = isMobileSMS,
                    IsMobileNotification = isNotif,
                    StartTime = scheduleShift.StartTime.GetStartTime(),
                    EndTime = scheduleShift.StartTime.GetEndTime(),
                    PublishType = 1,
                    PublishedWeek = scheduleShift.StartTime.GetStartTime(),
                    EmployeeIds = new List<int>()
                };

                // EmployeeIds holds only the assigned employee, or stays empty when no employee is
                // set.
                if (model.EmployeeId != null)
                {
                    publishDetails.EmployeeIds = new List<int> { (int)model.EmployeeId };
                }
            }


            var response = new MobileSaveScheduleRequest()
            {
                scheduleShift = scheduleShift,
                publishDetails = publishDetails
            };

            return response;
        }

        /// <summary>
        /// Builds a window on the calendar day of startTime, from 00:00:00 to 23:59:59, or on today
        /// when startTime is null. endTime is never read. For example, a start of 14:30 on some day
        /// gives that day from 00:00:00 to 23:59:59. The new values have DateTimeKind.Unspecified.
        /// </summary>
        public static ScheduleViewRequest Map(int locationId, int employeeId,bool isAdmin, DateTime? startTime, DateTime? endTime)
        {
            var now = DateTime.Now;
            var response = new ScheduleViewRequest()
            {
                LocationId = locationId,
                EmployeeId = employeeId,
                IsAdmin = isAdmin,
                StartTime = startTime == null ? new DateTime(now.Year, now.Month, now.Day, 0, 0, 0) : new DateTime(((DateTime)startTime).Year, ((DateTime)startTime).Month, ((DateTime)startTime).Day, 0, 0, 0),
                EndTime = startTime == null ? new DateTime(now.Year, now.Month, now.Day, 23, 59, 59) : new DateTime(((DateTime)startTime).Year, ((DateTime)startTime).Month, ((DateTime)startTime).Day, 23, 59, 59)
            };

            return response;
        }

        /// <summary>
        /// Same one-day window as the overload above, without the employee and admin fields.
        /// endTime is likewise ignored.
        /// </summary>
        public static RequestByLocationModel Map(int locationId, DateTime? startTime, DateTime? endTime)
        {
            var now = DateTime.Now;
            var response = new RequestByLocationModel()
            {
                LocationId = locationId,
                StartTime = startTime == null ? new DateTime(now.Year, now.Month, now.Day, 0, 0, 0) : new DateTime(((DateTime)startTime).Year, ((DateTime)startTime).Month, ((DateTime)startTime).Day, 0, 0, 0),
                EndTime = startTime == null ? new DateTime(now.Year, now.Month, now.Day, 23, 59, 59) : new DateTime(((DateTime)startTime).Year, ((DateTime)startTime).Month, ((DateTime)startTime).Day, 23, 59, 59)
            };

            return response;
        }


    }
}
