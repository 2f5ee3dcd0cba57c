/*
 * Converts timesheet rows in both directions between the server's EmployeeTimesheetModel and the
 * client TimesheetEntry. It also builds a period request from a selected date. Both copy mappers
 * wrap their work in try blocks with empty catches. A failure therefore yields a partial list or a
 * default model instead of an exception.
 */
using System;
using System.Collections.Generic;
using GalbeRio.Common;
using GalbeRio.Common.Models;

namespace GalbeRio.Client.Adapters
{
    public static class TimesheetAdapter
    {
        /// <summary>
        /// Copies the rows in order. A null items list throws at the foreach, is caught, and
        /// returns an empty list. An exception partway through keeps the entries already added.
        /// </summary>
        public static List<TimesheetEntry> Map(List<EmployeeTimesheetModel> items)
        {
            List<TimesheetEntry> list = new List<TimesheetEntry>();
            try
            {
                foreach (var item in items)
                {
                    TimesheetEntry entry = new TimesheetEntry()
                    {
                        Id = item.Id,
                        TimesheetEntryType = item.EntryTypeId,
                        PositionId = item.PositionId,
                        PositionName = item.PositionName,
                        EmployeeFirst = item.FirstName,
                        EmployeeLast = item.LastName,
                        Employee = item.Employee,
                        StartTime = item.StartTime,
                        EndTime = item.EndTime,
                        BreakMinutes = item.BreakMinutes,
                        LocationId = item.LocationId,
                        TimesheetEntryId = item.TimeSheetEntryId,
                        PublishedShiftId = item.PublishedShiftId,
                        EmployeeId = item.EmployeeId,
                        IsLocked = item.IsLocked,
                        SitePositionId = item.SitePositionId,
                        SitePositionName = item.SitePositionName
                    };

                    list.Add(entry);
                }
            }
            catch (Exception e)
            {

            }

            return list;
        }

        public static EmployeeTimesheetModel TimesheetMap(TimesheetEntry item)
        {
            // The model is created before the try, so a default model is returned if reading item
            // fails, for example when item is null.
            EmployeeTimesheetModel model = new EmployeeTimesheetModel();
            try
            {
                model = new EmployeeTimesheetModel()
                {
                    Id = item.Id,
                    EmployeeId = item.EmployeeId,
                    PublishedShiftId = item.PublishedShiftId,
                    LocationId = item.LocationId,
                    PositionId = item.PositionId == null ? 0 : item.PositionId.Value,
                    StartTime = item.StartTime,
                    EndTime = item.EndTime,
                    TimesheetEntryType = item.TimesheetEntryType,
                    Approved = item.Approved,
                    Rejected = item.Rejected,
                    BreakMinutes = item.BreakMinutes,
                    TimeSheetNotes = item.TimeSheetNotes
                };
            }
            catch (Exception e)
            {

            }

            return model;
        }

        /// <summary>
        /// A null date does not fall back to today: both ends are derived from DateTime.MinValue
        /// through the same GetStartTime and GetEndTime extensions.
        /// </summary>
        public static PeriodRequestModel Map(DateTime? dateSelected)
        {
            var request = new PeriodRequestModel()
            {
                StartTime = dateSelected != null ? ((DateTime)dateSelected).GetStartTime() : DateTime.MinValue.GetStartTime(),
                EndTime = dateSelected != null ? ((DateTime)dateSelected).GetEndTime() : DateTime.MinValue.GetEndTime()
            };

            return request;
        }
    }
}
