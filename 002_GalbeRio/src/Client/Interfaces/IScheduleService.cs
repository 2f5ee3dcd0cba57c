/*
 * Declares the asynchronous scheduling API: reading shifts for a location or customer, saving,
 * updating, unpublishing and deleting shifts with email, SMS and notification flags, managing day
 * notes and leave requests, and sharing shifts with subcontractors or customers. It also fetches
 * supporting shift data such as pay groups, customer rates, excess hours and compliance status.
 * Paged results come back as Pagination wrappers selected by a current page number.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Common.Models;

namespace GalbeRio.Client.Interfaces
{
    public interface IScheduleService
    {
        /// <summary>
        /// Both bounds are nullable, so a caller may leave either end of the window unset.
        /// </summary>
        Task<AvailabilitiesAndShiftsModel> GetLocationShifts(int locationId, DateTime? startTime, DateTime? endTime);

        Task<Pagination<EmployeeShiftModel>> GetManagerShiftsByCustomer(int customerId, int employeeId, DateTime startTime, DateTime endTime, int currentPage);

        Task<ScheduleShiftSupplementaryContext> GetScheduleShiftSupplementaryDetails(int scheduleShiftId, int personId, int companyId);
        /// <summary>
        /// The three flags default to false, so a call with only the request model passes no email,
        /// SMS or notification flag; UpdateShift and UnpublishShift share these defaults.
        /// </summary>
        Task<EmployeeShiftModel> SaveShiftv2(ScheduleShiftInfoRequestModel info, bool isEmail = false, bool isSMS = false, bool isNotif = false);
        Task<EmployeeShiftModel> UpdateShift(ScheduleShiftInfoRequestModel info, bool isEmail = false, bool isSMS = false, bool isNotif = false);
        Task<EmployeeShiftModel> UnpublishShift(ScheduleShiftInfoRequestModel info, bool isEmail = false, bool isSMS = false, bool isNotif = false);
        Task<List<ScheduleNoteModel>> GetDayNotes(int locationId, DateTime startTime);
        Task<bool> AddDayNote(ScheduleNoteModel model);
        Task<bool> UpdateDayNote(ScheduleNoteModel model);
        Task<bool> DeleteDayNote(int scheduleNoteId);
        /// <summary>
        /// Unlike the save, update and unpublish calls, the flags here have no defaults and a
        /// reject reason must be passed.
        /// </summary>
        Task<bool> DeleteShift(int scheduleShiftId, string rejectReason, bool isEmail, bool isSMS, bool hasNotification);

        /// <summary>
        /// The role template id is optional; results are paged ShiftEmployeeOrSubcontractor items.
        /// </summary>
        Task<Pagination<ShiftEmployeeOrSubcontractor>> GetEmployeesByShiftDetailsV2(string searchText, int? roleTemplateId, int siteId, DateTime startShift, int currentPage);
        Task<List<TimesheetEntryType>> GetLeaveTypes();
        /// <summary>
        /// Takes separate lists of new leaves, updated leaves and changed calendar events, so
        /// callers split their edits before the call; the notified manager, reason and leave type
        /// id apply to the whole batch.
        /// </summary>
        Task<List<LeaveRequestModel>> SaveLeaveRequest(DateTime startDate, DateTime endDate,
            List<LeaveRequestModel> newLeaves, List<LeaveRequestModel> updateLeaves,
                List<CalendarEventModel> updatedCalendarEventModels, EmployeeDto notifiedManager, string reason, int leaveType);

        Task<ScheduleEmployeeInfo> GetMobileShiftConflict(ShiftEmployeesRequest request);
        Task<LeaveDetail> GetLeaveDetail(int companyID);

        Task<decimal> GetEmployeeWorkHours(int employeeId, DateTime startWeekDateTime, DateTime endWeekDateTime);
        Task<SharedShiftContext> GetSharedShiftSupplementaryDetails(int scheduleShiftId);
        /// <summary>
        /// The publish count and list calls take the same customer, customer group and date
        /// arguments; the counts return a number, the lists return the shifts.
        /// </summary>
        Task<int> GetPublishToSubcontractorCount(int customerId, int customerGroupId, DateTime startDate, DateTime endDate);
        Task<int> GetPublishToCustomerCount(int customerId, int customerGroupId, DateTime startDate, DateTime endDate);
        Task<List<SubbySharingShift>> GetPublishToCustomerList(int customerId, int customerGroupId, DateTime startDate, DateTime endDate);
        Task<List<SubbySharingShift>> GetPublishToSubcontractorList(int customerId, int customerGroupId, DateTime startDate, DateTime endDate);
        Task<bool> ShareToSubcontractor(ShareToSubcontractorRequest requestParameters);
        Task<bool> ShareToCustomer(ShiftPublishToCustomerRequest requestParameters);
        Task<CustomerRate> GetDefaultCustomerRate(int customerId, int siteId);
        Task<Pagination<CustomerRate>> GetCustomerRates(string searchText, int customerId, int siteId, int currentPage);
        Task<PayGroup> GetDefaultPayGroupOption(int siteId, int employeeId, DateTime shiftStartDateTime);
        Task<List<PayGroup>> GetPayGroupOptions(string searchText, int currentPage);
        Task<ShiftExcessMaximumHour> GetShiftExcessHour(DateTime weekStart, DateTime weekEnd, ShiftMaxHourDetailDTO shiftMaxHourDetailDTO);
        Task<CriticalComplianceStatus> GetCriticalComplianceStatus(int employeeId, int roleTemplateId, DateTime startTime, DateTime endTime);
        /// <summary>
        /// Takes the whole proposed shift, with week bounds, break minutes and optional site
        /// position and pay group ids, and returns its supplementary detail in one call.
        /// </summary>
        Task<ShiftSupplementaryDetail> GetMobileShiftSupplementaryDetail(int companyId, DateTime weekStart, DateTime weekEnd, int shiftId, int employeeId, DateTime startTime, DateTime endTime, int BreakMins, int siteId, int? sitePositionId, int? paygroupId);

        Task<SubContractorShiftDetail> GetSubContractorSupplementaryDetails(int scheduleShiftId, int subContractorId, int companyId);
    }
}
