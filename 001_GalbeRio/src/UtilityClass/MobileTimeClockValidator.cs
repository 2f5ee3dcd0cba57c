/*
 * Validates mobile time clock clock-ins and clock-outs for published shifts and for unscheduled
 * timesheet entries, and writes every outcome into one TimeClockValidationResult held by the
 * instance. Each public method runs an ordered chain of guards and stops at the first one that
 * sets a result code, returning that same result object. Clock-out paths share
 * ValidateBaseClockOut for the site, signatures, customer approval and draft incident reports. The
 * Manager methods take an explicit time and skip GPS, while the other clock-out methods use the
 * device clock and add GPS, device-time, off-site and end-time checks. Later steps read the Site
 * that earlier steps stored, so the order of calls matters.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.Geolocator.Abstractions;
using Position = Plugin.Geolocator.Abstractions.Position;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.TimeClock;
using GalbeRio.Helpers;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace GalbeRio.UtilityClass
{
    /// <summary>
    /// Use one instance per validation: the result is created only in the constructor, and nothing
    /// here resets it, so codes, Site and flags set by an earlier call stay in place for a later
    /// one.
    /// </summary>
    public class MobileTimeClockValidator
    {
        /// <summary>
        /// Every public method returns this same object, so callers can read it from the property
        /// or from the returned value.
        /// </summary>
        public TimeClockValidationResult TimeClockValidationResult { get; set; }

        public MobileTimeClockValidator()
        {
            TimeClockValidationResult = new TimeClockValidationResult();
        }
        #region Public Methods

        /// <summary>
        /// Guards run in order and the first failure wins: missing shift, clock-in after the shift
        /// end, any blank custom ID answer, empty note, no clock-in site for the position, then a
        /// missing signature where the shift's position asks for one. customIDAnswers, each Answer
        /// and timeSheetNote are read without null checks, so callers pass empty values rather than
        /// null.
        /// </summary>
        public async Task<TimeClockValidationResult> ValidateManagerPublishedShiftClockIn(DateTime clockInTime, string timeSheetNote, EmployeeScheduleShiftDetails employeeScheduleShift, List<CustomIDAnswer> customIDAnswers, byte[] signatureByteArray)
        {
            if (employeeScheduleShift == null)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.EmployeeScheduleShiftNull);
                return TimeClockValidationResult;
            }

            // Equal times pass, so clocking in exactly at EndTime is accepted; 18:05 against an
            // EndTime of 18:00 stops here before any answer is looked at.
            if (clockInTime > employeeScheduleShift.EndTime)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.ClockInTimeIsGreaterThanShiftEndTime);
                return TimeClockValidationResult;
            }
            // An empty list skips the answer check; otherwise one answer of length zero fails the
            // whole request, while an answer of spaces has length above zero and passes.
            if (customIDAnswers.Count > 0)
            {
                if (customIDAnswers.Where(c => c.Answer.Length == 0).ToList().Count > 0)
                {
                    TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.CustomIDAnswersRequired);
                    return TimeClockValidationResult;
                }
            }
            if (timeSheetNote.Length == 0)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.TimeSheetNoteRequired);
                return TimeClockValidationResult;
            }

            // The site is fetched from the locations service by the shift's PositionId, not passed
            // in as a PositionModel the way the clock-out methods receive it.
            var site = await DependencyService.Get<ILocationsService>().GetMobileTimeClockPosition(employeeScheduleShift.PositionId);
            if (site == null)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.SiteIsNull);
                return TimeClockValidationResult;
            }

            TimeClockValidationResult.SetSite(site);
            // The signature rule comes from the shift's flag here, while clock-out paths read
            // IsSignatureTimeClockEnabled from the position model.
            if (employeeScheduleShift.IsPositionSignatureTimeClockEnabled && signatureByteArray == null)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.SignatureRequired);
                return TimeClockValidationResult;
            }

            return TimeClockValidationResult;
        }


        /// <summary>
        /// Uses the clockOutTime supplied by the caller rather than the device clock and never
        /// touches GPS. Guards run in order: shift present, clock-out not before the shift start,
        /// an open Work entry exists, clock-out not before that entry's TimeIn, non-empty note,
        /// shift has an EmployeeId, then the base clock-out checks.
        /// </summary>
        public async Task<TimeClockValidationResult> ValidateManagerPublishedShiftClockOut(DateTime clockOutTime, TimesheetEntry timesheetEntry, EmployeeScheduleShiftDetails employeeScheduleShift, PositionModel scheduleShiftPosition, byte[] signatureByteArray, bool isManagerClockOutApproval, string customerName, byte[] customerSignatureByteArray, string timeSheetNote)
        {
            if (employeeScheduleShift == null)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.EmployeeScheduleShiftNull);
                return TimeClockValidationResult;
            }
            // For example, a shift starting at 09:00 with a clockOutTime of 08:55 stops here.
            if (clockOutTime < employeeScheduleShift.StartTime)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.ClockOutDateTimeIsLessThanShitStartTime);
                return TimeClockValidationResult;
            }
            // Only the first open entry of type Work is checked. Entries that are already
            // clocked out, or of other types, are ignored.
            var timeClockEntryDto = timesheetEntry?.TimeClockEntries?.Where(tce => tce.TimeOut == null && tce.EntryType == TimeClockEntryType.Work)?.FirstOrDefault();
            if (timeClockEntryDto == null)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.TimeClockEntryNull);
                return TimeClockValidationResult;
            }
            // A clock-out equal to TimeIn passes; only a strictly earlier time fails.
            if (clockOutTime < timeClockEntryDto.TimeIn)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.ClockOutDateTimeIsLessThanClockInTime);
                return TimeClockValidationResult;
            }
            if (timeSheetNote.Length == 0)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.TimeSheetNoteRequired);
                return TimeClockValidationResult;
            }
            // EmployeeId is nullable on the shift, and its Value is read below only after this
            // guard.
            if (!employeeScheduleShift.EmployeeId.HasValue)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.EmployeeIdNull);
                return TimeClockValidationResult;
            }

            // The shift's LocationId goes into the base check's customerId parameter, and the
            // final false skips the draft incident report lookup.
            await ValidateBaseClockOut(employeeScheduleShift.EmployeeId.Value, scheduleShiftPosition, employeeScheduleShift.LocationId, 
                employeeScheduleShift.StartTime, signatureByteArray, isManagerClockOutApproval, customerName, 
                customerSignatureByteArray, false);

            // Both branches return the same object, so what the caller sees is whatever code the
            // base check left.
            if (TimeClockValidationResult.ResultCode != TimeClockValidationResultCode.Success)
            {
                return TimeClockValidationResult;
            }

            return TimeClockValidationResult;
        }

        /// <summary>
        /// Same chain as the published manager clock-out, with the timesheet entry standing in for
        /// a shift: there is no shift-start check, and the entry must carry a PositionId. A missing
        /// entry reports EmployeeScheduleShiftNull, the same code used for a missing shift.
        /// </summary>
        public async Task<TimeClockValidationResult> ValidateManagerUnscheduledShiftClockOut(DateTime clockOutTime, TimesheetEntry timesheetEntry, PositionModel scheduleShiftPosition, byte[] signatureByteArray, bool isManagerClockOutApproval, string customerName, byte[] customerSignatureByteArray, string timeSheetNote)
        {
            if (timesheetEntry == null || !timesheetEntry.PositionId.HasValue)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.EmployeeScheduleShiftNull);
                return TimeClockValidationResult;
            }
            // timesheetEntry is known non-null here, so only a null TimeClockEntries list or the
            // lack of an open Work entry leads to TimeClockEntryNull.
            var timeClockEntryDto = timesheetEntry?.TimeClockEntries?.Where(tce => tce.TimeOut == null && tce.EntryType == TimeClockEntryType.Work)?.FirstOrDefault();
            if (timeClockEntryDto == null)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.TimeClockEntryNull);
                return TimeClockValidationResult;
            }
            if (clockOutTime < timeClockEntryDto.TimeIn)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.ClockOutDateTimeIsLessThanClockInTime);
                return TimeClockValidationResult;
            }
            if (timeSheetNote.Length == 0)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.TimeSheetNoteRequired);
                return TimeClockValidationResult;
            }
            // EmployeeId is a plain int on the entry, so zero or below counts as no employee: 0
            // fails and 1 passes.
            if (timesheetEntry.EmployeeId <= 0)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.EmployeeIdNull);
                return TimeClockValidationResult;
            }

            // The entry's LocationId and StartTime feed the base check, again with the draft
            // incident report lookup turned off.
            await ValidateBaseClockOut(timesheetEntry.EmployeeId, scheduleShiftPosition, timesheetEntry.LocationId, timesheetEntry.StartTime, signatureByteArray, isManagerClockOutApproval, customerName, customerSignatureByteArray, false);
            if (TimeClockValidationResult.ResultCode != TimeClockValidationResultCode.Success)
            {
                return TimeClockValidationResult;
            }

            return TimeClockValidationResult;
        }

        /// <summary>
        /// Clock-out time is DateTime.Now. After the shift-start check and the base checks, which
        /// include the draft incident report lookup by default, the GPS-related checks run only
        /// when the site has coordinates and a maximum distance; a site without them passes with
        /// IsSiteValidForCheckingPosition false.
        /// </summary>
        public async Task<TimeClockValidationResult> ValidatePublishedShiftClockOut(EmployeeScheduleShiftDetails employeeScheduleShift, PositionModel scheduleShiftPosition, int employeeId, Position gpsPosition, byte[] signatureByteArray, bool isManagerClockOutApproval, string customerName, byte[] customerSignatureByteArray, string timeSheetNote)
        {
            if (employeeScheduleShift == null)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.EmployeeScheduleShiftNull);
                return TimeClockValidationResult;
            }

            // Device time is compared with the shift start, so clocking out one minute before
            // StartTime fails with the shift-start code.
            if (DateTime.Now < employeeScheduleShift.StartTime)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.ClockOutDateTimeIsLessThanShitStartTime);
                return TimeClockValidationResult;
            }

            await ValidateBaseClockOut(employeeId, scheduleShiftPosition, employeeScheduleShift.LocationId, 
                employeeScheduleShift.StartTime, signatureByteArray, isManagerClockOutApproval, customerName, 
                customerSignatureByteArray);
            if (TimeClockValidationResult.ResultCode != TimeClockValidationResultCode.Success)
            {
                return TimeClockValidationResult;
            }

            // Reads the Site that SetSite stored inside ValidateBaseClockOut, so this has to run
            // after that call.
            TimeClockValidationResult.IsSiteValidForCheckingPosition = SiteValidForCheckingGPS(TimeClockValidationResult.Site);

            if (TimeClockValidationResult.IsSiteValidForCheckingPosition)
            {
                await ValidateDeviceGPS(gpsPosition);
                if (TimeClockValidationResult.ResultCode != TimeClockValidationResultCode.Success)
                {
                    return TimeClockValidationResult;
                }
                // Tampering can only be judged when the site supplies a local time; without
                // LocalTime the device clock is accepted as it is.
                if (TimeClockValidationResult.Site.LocalTime.HasValue)
                {
                    if (MobileTimeClockUtility.IsDeviceTimeTampered(TimeClockValidationResult.Site.LocalTime.Value))
                    {
                        TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.DeviceTimeTampered);
                        return TimeClockValidationResult;
                    }
                }
                // The outcome of the off-site check is not tested before the end-time step runs,
                // so both steps can add to the same result.
                ValidateClockOutOffSite(TimeClockValidationResult.Site, gpsPosition, timeSheetNote);

                // This step exists only on the published-shift path, because it needs the shift's
                // EndTime and its own timesheet entry.
                ValidatePublishedShiftClockOutTime(employeeScheduleShift, TimeClockValidationResult.Site, gpsPosition);
            }

            return TimeClockValidationResult;
        }

        /// <summary>
        /// Same flow as the published employee clock-out without the shift-start check and without
        /// the published end-time step; the base checks run with the draft incident report lookup
        /// turned on.
        /// </summary>
        public async Task<TimeClockValidationResult> ValidateUnscheduledShiftClockOut(TimesheetEntry timesheetEntry, PositionModel scheduleShiftPosition, int employeeId, Position gpsPosition, byte[] signatureByteArray, bool isManagerClockOutApproval, string customerName, byte[] customerSignatureByteArray, string timeSheetNote)
        {
            if (timesheetEntry == null || !timesheetEntry.PositionId.HasValue)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.EmployeeScheduleShiftNull);
                return TimeClockValidationResult;
            }

            await ValidateBaseClockOut(employeeId, scheduleShiftPosition, timesheetEntry.LocationId, timesheetEntry.StartTime, signatureByteArray, isManagerClockOutApproval, customerName, customerSignatureByteArray, true);
            if (TimeClockValidationResult.ResultCode != TimeClockValidationResultCode.Success)
            {
                return TimeClockValidationResult;
            }

            TimeClockValidationResult.IsSiteValidForCheckingPosition = SiteValidForCheckingGPS(TimeClockValidationResult.Site);

            if (TimeClockValidationResult.IsSiteValidForCheckingPosition)
            {
                await ValidateDeviceGPS(gpsPosition);
                if (TimeClockValidationResult.ResultCode != TimeClockValidationResultCode.Success)
                {
                    return TimeClockValidationResult;
                }
                if (TimeClockValidationResult.Site.LocalTime.HasValue)
                {
                    if (MobileTimeClockUtility.IsDeviceTimeTampered(TimeClockValidationResult.Site.LocalTime.Value))
                    {
                        TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.DeviceTimeTampered);
                        return TimeClockValidationResult;
                    }
                }
                ValidateClockOutOffSite(TimeClockValidationResult.Site, gpsPosition, timeSheetNote);
            }

            return TimeClockValidationResult;
        }

        /// <summary>
        /// Unlike the employee paths, GPS state and device time are checked whether or not the site
        /// has coordinates, and there is no off-site distance or note check. EmployeeId.Value is
        /// read directly, so the shift must carry an EmployeeId.
        /// </summary>
        public async Task<TimeClockValidationResult> ValidateForceClockOutPublishedShiftClockOut(EmployeeScheduleShiftDetails employeeScheduleShift, PositionModel scheduleShiftPosition, Position gpsPosition, byte[] signatureByteArray, bool isManagerClockOutApproval, string customerName, byte[] customerSignatureByteArray)
        {
            if (employeeScheduleShift == null)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.EmployeeScheduleShiftNull);
                return TimeClockValidationResult;
            }

            // Uses device time, as the employee paths do, rather than a time supplied by the
            // caller.
            if (DateTime.Now < employeeScheduleShift.StartTime)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.ClockOutDateTimeIsLessThanShitStartTime);
                return TimeClockValidationResult;
            }

            await ValidateBaseClockOut(employeeScheduleShift.EmployeeId.Value, scheduleShiftPosition, employeeScheduleShift.LocationId, 
                employeeScheduleShift.StartTime, signatureByteArray, isManagerClockOutApproval, customerName, 
                customerSignatureByteArray);

            await ValidateDeviceGPS(gpsPosition);
            if (TimeClockValidationResult.ResultCode != TimeClockValidationResultCode.Success)
            {
                return TimeClockValidationResult;
            }

            if (TimeClockValidationResult.Site.LocalTime.HasValue)
            {
                if (MobileTimeClockUtility.IsDeviceTimeTampered(TimeClockValidationResult.Site.LocalTime.Value))
                {
                    TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.DeviceTimeTampered);
                    return TimeClockValidationResult;
                }
            }

            return TimeClockValidationResult;
        }

        /// <summary>
        /// Here the device GPS checks come first and the base checks last, with the draft incident
        /// report lookup on, and there is no device time check. An entry without a PositionId
        /// reports TimeSheetEntryNull, and timesheetEntry itself is read without a null check.
        /// </summary>
        public async Task<TimeClockValidationResult> ValidateForceClockOutUnscheduledShiftClockOut(TimesheetEntry timesheetEntry, PositionModel scheduleShiftPosition, Position gpsPosition, byte[] signatureByteArray, bool isManagerClockOutApproval, string customerName, byte[] customerSignatureByteArray)
        {
            if (!timesheetEntry.PositionId.HasValue)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.TimeSheetEntryNull);
                return TimeClockValidationResult;
            }

            await ValidateDeviceGPS(gpsPosition);
            if (TimeClockValidationResult.ResultCode != TimeClockValidationResultCode.Success)
            {
                return TimeClockValidationResult;
            }

            // Nothing follows this call, so any code it sets is the final result.
            await ValidateBaseClockOut(timesheetEntry.EmployeeId, scheduleShiftPosition, timesheetEntry.LocationId, timesheetEntry.StartTime, 
                signatureByteArray, isManagerClockOutApproval, customerName, customerSignatureByteArray, true);

            return TimeClockValidationResult;
        }

        /// <summary>
        /// Shared final stage of every clock-out path. It stores the position as the result's Site,
        /// then checks the employee signature when the position requires one, the customer name and
        /// signature when isManagerClockOutApproval is true, and last a saved draft incident report
        /// when the company enables incident reports and checkHasIncidentDrafReport is true. Only
        /// the manager clock-outs pass false; the parameter defaults to true.
        /// </summary>
        async Task ValidateBaseClockOut(int employeeId, PositionModel scheduleShiftSite,
            int customerId, DateTime startTime, byte[] signatureByteArray,
            bool isManagerClockOutApproval, string customerName, byte[] customerSignatureByteArray, bool checkHasIncidentDrafReport = true)
        {
            if (scheduleShiftSite == null)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.SiteIsNull);
                return;
            }

            // Site is stored before any signature or approval guard, so it is set on the result
            // even when one of them fails.
            TimeClockValidationResult.SetSite(scheduleShiftSite);
            if (scheduleShiftSite.IsSignatureTimeClockEnabled && signatureByteArray == null)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.SignatureRequired);
                return;
            }

            if (isManagerClockOutApproval)
            {
                // customerName is read directly, so an empty string fails here and callers pass
                // empty rather than null.
                if (customerName.Length == 0)
                {
                    TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.CustomerNameRequired);
                    return;
                }

                if (customerSignatureByteArray == null)
                {
                    TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.CustomerSignatureRequired);
                    return;
                }
            }

            if (CachedData.Instance.CompanyConfig.EnableIncidentReport && checkHasIncidentDrafReport)
            {

                var rawTime = DateTime.Now;
                // Drops the sub-second part of the current time; for example 14:32:07.845 becomes
                // 14:32:07 before it goes to the service.
                var cleanedTime = new DateTime(rawTime.Year, rawTime.Month, rawTime.Day, rawTime.Hour, rawTime.Minute, rawTime.Second);

                // customerId carries the LocationId that callers pass in, alongside the position
                // Id, employee, the shift or entry StartTime and the trimmed current time.
                var hasDraftIncidentReport = await DependencyService.Get<IIncidentReportFormService>()
                .HasDrafReport(customerId, scheduleShiftSite.Id, employeeId, startTime, cleanedTime);

                // A found draft sets a failure code, and since this is the last step no early
                // return is needed.
                if (hasDraftIncidentReport)
                {
                    TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.HasDraftIncidentReport);
                }

            }
        }

        /// <summary>
        /// Checks in order that GPS is switched on, that no mock location is in use and that a
        /// position was supplied; the first failure sets its code and returns. Because gpsPosition
        /// is tested last, a disabled GPS reports GPSNotEnabled even when no position was passed.
        /// </summary>
        async Task ValidateDeviceGPS(Position gpsPosition)
        {
            // A new GeolocatorManager is made on each call, and nothing from it is kept between
            // calls.
            var gpsManager = new GeolocatorManager();

            var isGpsEnabled = await gpsManager.IsGPSEnabledAsync();
            if (!isGpsEnabled)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.GPSNotEnabled);
                return;
            }

            var isUsingMockLocation = await gpsManager.IsUsingMockLocation();
            if (isUsingMockLocation)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.UsingMockLocation);
                return;
            }

            if (gpsPosition == null)
            {
                TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.GPSPositionIsNull);
                return;
            }
        }

        /// <summary>
        /// Decides whether the clock-out happened away from the site. Being within range, or an
        /// off-site type of None, ends the check with only TimeClockOffSiteType changed.
        /// </summary>
        void ValidateClockOutOffSite(PositionModel site, Position gpsPosition, string timeSheetNote)
        {
            var clockOutWithinDistance = MobileTimeClockUtility.IsDistanceWithinTheRange(site, gpsPosition);
            TimeClockValidationResult.TimeClockOffSiteType = MobileTimeClockUtility.GetTimeClockOutOffSiteType(gpsPosition, clockOutWithinDistance);

            if (TimeClockValidationResult.TimeClockOffSiteType == TimeClockOffSiteType.None || clockOutWithinDistance)
            {
                return;
            }

            // From here the result is marked off-site whichever branch follows, including when the
            // note check below fails.
            TimeClockValidationResult.IsClockOutOffSite = true;

            // For a ClockOutOfRange type, a note of at least 3 characters is required, and the published
            // shift end time is used. Any other off-site type only needs the user to confirm.
            if (TimeClockValidationResult.TimeClockOffSiteType == TimeClockOffSiteType.ClockOutOfRange)
            {
                // A two-character note such as "ok" fails, while "Car" passes; the same note can
                // be empty on this path, since nothing earlier checks its length.
                if (timeSheetNote.Length < 3)
                {
                    TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.TimeSheetNoteRequired);
                    return;
                }
                TimeClockValidationResult.UsedPublishedShiftEndTime = true;

                return;
            }

            // Adds a prompt for the user to confirm rather than a failure code, so the result code
            // is left as it was.
            TimeClockValidationResult.AddUserValidation(TimeClockUserValidationResultCode.UserValidatesOffSiteClockOut);
        }

        /// <summary>
        /// Acts only when the shift has already ended by device time and the device is within range
        /// of the site. It then finds the open Work entry on the shift's own timesheet entry. For
        /// example, with a 17:00 end and now 17:40, a clock-in at 08:00 asks the user to confirm
        /// the published end time as time out, while a clock-in at 17:10 sets
        /// UsedPublishedShiftEndTime to false.
        /// </summary>
        void ValidatePublishedShiftClockOutTime(EmployeeScheduleShiftDetails employeeScheduleShift, PositionModel site, Position gpsPosition)
        {
            // Distance is computed again with the same inputs as the off-site check, so a
            // within-range clock-out can reach this branch and an off-site one cannot.
            var clockOutWithinDistance = MobileTimeClockUtility.IsDistanceWithinTheRange(site, gpsPosition);
            if (employeeScheduleShift.EndTime < DateTime.Now && clockOutWithinDistance)
            {
                if (employeeScheduleShift?.TimeSheetEntry == null)
                {
                    TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.TimeSheetEntryNull);
                    return;
                }
                // Requires TimeClockEntries on the shift's timesheet entry to be non-null, as it
                // is read directly.
                var timeClockEntryDto = employeeScheduleShift.TimeSheetEntry.TimeClockEntries.FirstOrDefault(tce => tce.TimeOut == null && tce.EntryType == TimeClockEntryType.Work);
                if (timeClockEntryDto == null)
                {
                    TimeClockValidationResult.SetValidationResultCode(TimeClockValidationResultCode.TimeClockEntryNull);
                    return;
                }
                // An entry that began at or after the shift end already lies past the published
                // end time, so that time is not used.
                if (timeClockEntryDto.TimeIn >= employeeScheduleShift.EndTime)
                {
                    TimeClockValidationResult.UsedPublishedShiftEndTime = false;
                    return;
                }
                TimeClockValidationResult.AddUserValidation(TimeClockUserValidationResultCode.UserValidateUsePublishedEndTimeAsTimeOut);
            }
        }

        /// <summary>
        /// A site counts as GPS-checkable only when both coordinates are non-zero and a maximum
        /// distance is set, so a site at latitude 0 or longitude 0 is skipped. The site must not be
        /// null, since its members are read directly.
        /// </summary>
        public bool SiteValidForCheckingGPS(PositionModel site)
        {
            if (site.Longitude != 0 && site.Latitude != 0 && site.MobileTimeClockMaxDistance != null)
            {
                return true;
            }
            return false;
        }


        #endregion

        #region Static Methods
        /// <summary>
        /// Sends the device and site coordinates, the action and log types and the extra arguments
        /// to the time clock service, then records an analytics event tagged with the current
        /// user's email. Any exception from these calls, including one from a null site or
        /// gpsPosition, is caught and sent to crash reporting and is not rethrown.
        /// </summary>
        public static async Task RequestAddMobileTimeClockLog(MobileTimeClockLogType mobileTimeClockLogType, MobileTimeClockActionType mobileTimeClockActionType, int customerId, PositionModel site, Dictionary<string, string> arguments, Position gpsPosition)
        {
            try
            {
                await DependencyService.Get<ITimeClockService>().AddMobileTimeClockLog
                (
                    null,
                    customerId,
                    site.Id,
                    new Coordinates() { Latitude = gpsPosition.Latitude, Longitude = gpsPosition.Longitude },
                    new Coordinates() { Latitude = site.Latitude, Longitude = site.Longitude },
                    mobileTimeClockActionType,
                    mobileTimeClockLogType,
                    arguments
                );

                // The event uses the mock-location analytics key for whatever log type was passed
                // in.
                Analytics.TrackEvent(Constants.ANALYTICS_MOBILETIMECLOCK_ISMOCKLOCATION_KEY, new Dictionary<string, string>() {
                        { "Employee Email", UserDefaultsManager.CurrentUserEmail }
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> {
                { Constants.ANALYTICS_METHOD_KEY, "MobileTimeClockValidation.RequestAddMobileTimeClockLog"}
                });
            }
        }
        #endregion
    }
}
