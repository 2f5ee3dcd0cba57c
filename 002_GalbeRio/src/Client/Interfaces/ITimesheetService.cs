/*
 * Declares timesheet operations: entry types, saving, listing approved and own timesheets,
 * updating and deleting entries, time clock entries and notes, and processing pay and services for
 * one entry.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Common;
using GalbeRio.Common.Models;

namespace GalbeRio.Client.Interfaces
{
    public interface ITimesheetService
    {
        Task<List<TimesheetEntryType>> GetTimesheetEntryTypes();

        Task<CustomResponseMessage> SaveTimesheet(EmployeeTimesheetModel model);

        Task<List<TimesheetEntry>> GetApprovedTimesheets(int locationId, DateTime startTime, DateTime endTime);

        /// <summary>
        /// This is the only synchronous member here: it returns Timesheets rather than a Task.
        /// </summary>
        Timesheets GetTimesheets(int locationId, DateTime startTime, DateTime endTime);
        Task DeleteTimesheet(int timesheetId);

        Task<TimesheetEntry> UpdateTimesheet(TimesheetEntry timesheet);

        Task<EmployeeShiftsAndTimesheets> GetMyTimesheets(DateTime startTime, DateTime endTime);

        Task<int> AddUpdateEmployeeEntry(EmployeeTimesheetModel model);
        Task<bool> DeleteEmployeeTimesheetEntry(int employeeTimesheetEntryId);

        Task<List<TimesheetEntry>> GetTimeclockEntries(int locationId, DateTime startDate);

        Task<List<TimeSheetNote>> GetTimeSheetNotes(int timeSheetEntryId);
        /// <summary>
        /// V2 takes explicit employee, person and company ids and returns a list, where
        /// GetMyTimesheets returns a single result for the range.
        /// </summary>
        Task<List<EmployeeShiftsAndTimesheets>> GetMyTimesheetsV2(
            DateTime startTime,
            DateTime endTime,
            int employeeId,
            int personId,
            int companyId);
        Task<bool> ProcessTimeSheetsPayAndServices(int timeSheetEntryId);
    }
}
