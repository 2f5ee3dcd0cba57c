/*
 * Numeric codes naming failures in company, employee, shift, renewal, paging, time-clock,
 * welfare-check and NFC handling, grouped under banner comments by area. Every member but the last
 * has an explicit value, so members can be reordered without changing their numbers. A cast from
 * an integer that is not listed yields an unnamed ErrorCode value rather than an error.
 */
namespace GalbeRio.Common.Models.CommonRequest
{
    public enum ErrorCode
    {
        /// <summary>
        /// Zero is default(ErrorCode), so a field or property of this type that is never assigned
        /// reads as GenericException.
        /// </summary>
        GenericException = 0,
        //**********************************************************************************************************
        //                  Common Error Code - 1 .. 999
        //**********************************************************************************************************
        IncorrectCompanyIdFormat = 1,
        IncorrectEmployeeIdFormat = 2,
        CompanyNotFound = 3,
        EmployeeNotFound = 4,
        RoleNotFound = 5,
        InvalidRole = 6,
        PositionNotFound = 7,
        PayCalendarNotFound = 8,
        SiteLocationNotFound = 9,
        /// <summary>
        /// These two sit in the common block but lie well past the 1..9 run, so a new common code
        /// must not reuse 404 or 500.
        /// </summary>
        AccountNotFound = 404,
        InternalServer = 500,

        //**********************************************************************************************************
        //                  Offer Shift Error Code - 1001 .. 1010
        //**********************************************************************************************************
        OfferShiftConflict = 1001,
        OfferShiftNotAvailable = 1002,
        OfferShiftNotFound = 1003,

        //**********************************************************************************************************
        //                  Published Shift Error Code - 1011 .. 1020
        //**********************************************************************************************************
        PublishedShiftNotFound = 1011,
        PublishedShiftParamaterIncorrect = 1012,

        //**********************************************************************************************************
        //                  Schedule Shift Error Code
        //**********************************************************************************************************
        ScheduleShiftNotFound = 1013,
        /// <summary>
        /// 3001 lies outside every range named in the banners.
        /// </summary>
        ScheduleShiftConcurrencyIssue = 3001,

        //**********************************************************************************************************
        //                  Publish Shift Error Code
        //**********************************************************************************************************
        ShiftsToBePublishedHasExpiredLicence = 1018,
        SkillMatchOverridePasswordDoesNotMatch = 1019,

        /// <summary>
        /// The renewal codes 1021..1025 have no banner and start just past the published-shift
        /// range.
        /// </summary>
        EmployeeRenewalNotFound = 1021,
        StoredEmployeeRenewalRequestListNullReturn = 1022,
        ExistingEmployeeRenewalRequestFound = 1023,
        EmployeeRenewalRequestNotFound = 1024,
        EmployeeRenewalRequestAlreadyApproved = 1025,

        //**********************************************************************************************************
        //                  MISC Error Code - 1101 .. 1110
        //**********************************************************************************************************
        InvalidPersonId = 1101,
        InvalidEmployeeId = 1102,
        InvalidCompanyId = 1103,
        InvalidLocationId = 1104,
        InvalidPositionId = 1105,
        InvalidSiteId = 1106,
        InvalidSiteLocationId = 1107,
        InvalidEmployeeRenewalId = 1107,

        //**********************************************************************************************************
        //                  PAGING Error Code - 1201 .. 1210
        //**********************************************************************************************************
        InvalidPageIndex = 1201,
        InvalidPageSize = 1202,
        InvalidDate = 1203,

        //**********************************************************************************************************
        //                  TIME_CLOCK Error Code - 1301 .. 1310
        //**********************************************************************************************************
        PublishedShiftHasAlreadyTimeClock = 1301,
        PublishedShiftTimeSheetIsAlreadyApproved = 1302,

        //**********************************************************************************************************
        //                  WELFARE_CHECK Error Code - 1401.. 1410
        //**********************************************************************************************************
        InvalidSiteCoordinates = 1401,

        //**********************************************************************************************************
        //                  Digital Report NFC Code - 1817
        //**********************************************************************************************************
        DuplicateNFCDetail = 1817,
        /// <summary>
        /// With no explicit value this takes one more than the member before it, 1817 + 1 = 1818,
        /// and it would shift if that value were edited or a member were inserted above it.
        /// </summary>
        MissingPayCalendar
    }
}
