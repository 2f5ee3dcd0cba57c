/*
 * Declares the asynchronous time clock API: loading clock context for an employee or a manager,
 * adding and updating clock entries with image, signature and photo bytes, starting and ending
 * breaks, adding notes, logging mobile clock actions with user and site coordinates, recording QR
 * checkpoints and validating QR text into a site location. Clock-in and break start take a single
 * AddClockEntryDto, while updating and ending a break take a list of TimeClockEntryDto.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Client.Services;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.QRCode;
using GalbeRio.Common.Models.StaffTimeSheet;
using GalbeRio.Common.Models.TimeClock;

namespace GalbeRio.Client.Interfaces
{
    public interface ITimeClockService
    {
        Task<MobileTimeClockContext> GetEmployeeScheduleWithTimeClock(int employeeId, int companyId);

        Task<TimeClockContextData> GetTimeClockContext(int companyId, int employeeId);

        Task<EmployeeScheduleShift> GetForceClockOutContext(int employeeId);

        Task<TimeClockContextData> GetMobileTimeClockContext(int companyId, int employeeId);

        Task<TimesheetEntry> AddTimeClockEntry(AddClockEntryDto entry, byte[] imageStream, byte[] photoCapture);

        /// <summary>
        /// Sends the entry list with notes, a customer note, the note's source, and three byte
        /// arrays for the employee signature, the customer signature and a photo.
        /// </summary>
        Task<TimesheetEntry> UpdateTimeClockEntry(
            List<TimeClockEntryDto> entries,
            string notes,
            CustomerTimeClockNoteDTO customerTimeSheetNote,
            TimeSheetNoteSource timeSheetNoteSource,
            byte[] signatureByteArray,
            byte[] customerSignatureByteArray,
            byte[] photoByteArray);

        Task<TimesheetEntry> MobileTimeClockStartBreak(AddClockEntryDto entry);

        Task<TimesheetEntry> MobileTimeClockEndBreak(List<TimeClockEntryDto> entries);

        Task<bool> SendPinsToEmployees(string employeeIds);

        Task<bool> GetUserHaveOpenTimeClockEntry(int employeeId);

        Task<TimeSheetNote> AddTimeSheetNote(int timeSheetEntryId, TimeSheetNoteSource timeSheetNoteSource, int InEnteredById, string note);

        /// <summary>
        /// Records the user's and the site's coordinates with the action type, log type and
        /// free-form string arguments; the published shift id may be null.
        /// </summary>
        Task<bool> AddMobileTimeClockLog(int? publishedShitId, int locationId, int positionId, Coordinates userCoordinates, Coordinates siteCoordinates, MobileTimeClockActionType mobileTimeClockActionType, MobileTimeClockLogType mobileTimeClockLogType, Dictionary<string, string> arguments);
        Task<bool> AddQRCheckpoint(string comments, int siteLocationId, int siteId, bool? isWithinRange, Coordinates userCoordinates, Coordinates siteCoordinates, CheckpointArguments arguments);

        /// <summary>
        /// Both the published shift id and the timesheet entry id are nullable.
        /// </summary>
        Task<ManagerTimeClockContext> GetManagerTimeClockContext(int? publishedShiftId, int? timeSheetEntryId, int employeeId, int siteId);

        Task<WeeklyAprrovedTimeSheet> GetApprovedTimeSheet(DateTime startWeek, DateTime endWeek, int employeeId, int companyId);

        Task<SiteLocation> ValidateQR(string text, int companyId);
    }
}
