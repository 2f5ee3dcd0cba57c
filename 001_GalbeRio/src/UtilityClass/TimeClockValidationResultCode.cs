/*
 * Defines nineteen result codes with implicit values from 0 to 18, so inserting or reordering
 * members shifts every later number and changes any stored or cast integer.
 */
namespace GalbeRio.UtilityClass
{
    /// <summary>
    /// Time clock validation result code.
    /// </summary>
    public enum TimeClockValidationResultCode
    {
        /// <summary>
        /// Success is 0, which makes it the enum's default value.
        /// </summary>
        Success,
        EmployeeScheduleShiftNull,
        TimeSheetEntryNull,
        TimeClockEntryNull,
        ClockInTimeIsGreaterThanShiftEndTime,
        ClockOutDateTimeIsLessThanShitStartTime,
        ClockOutDateTimeIsLessThanClockInTime,
        TimeSheetNoteRequired,
        SiteIsNull,
        GPSNotEnabled,
        UsingMockLocation,
        GPSPositionIsNull,
        SignatureRequired,
        CustomerNameRequired,
        CustomerSignatureRequired,
        HasDraftIncidentReport,
        CustomIDAnswersRequired,
        EmployeeIdNull,
        DeviceTimeTampered
    }
}
