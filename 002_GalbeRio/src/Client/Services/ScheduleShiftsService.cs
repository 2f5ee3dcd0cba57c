/*
 * Wraps the scheduling server calls for shifts, day notes, leave requests, sharing to
 * subcontractors or customers, rates, pay groups and compliance checks, and turns each server
 * reply into a typed result or a success flag. Each public method builds either an array of string
 * key/value pairs or a request object and passes it to the inherited CustomSendAsync. Pair arrays
 * go in as the second argument and request objects as the third. Several methods read the
 * signed-in user's company, employee id and role flags from UserDefaultsManager, so that state
 * must be set before they are called. No method keeps state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalbeRio.Client.Adapters;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.Models;
using GalbeRio.Common;
using GalbeRio.Helpers;

namespace GalbeRio.Client.Services
{
    /// <summary>
    /// Implements IScheduleService on top of BaseService. Every method awaits exactly one
    /// CustomSendAsync call. Most date values are formatted with
    /// Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT so the server receives one consistent
    /// text layout.
    /// </summary>
    public class ScheduleShiftsService : BaseService, IScheduleService
    {
        /// <summary>
        /// Loads availabilities and shifts for one location over an optional time window, then
        /// drops any returned shift that belongs to a different location.
        /// </summary>
        public async Task<AvailabilitiesAndShiftsModel> GetLocationShifts(int locationId, DateTime? startTime, DateTime? endTime)
        {
            // IsAdminOrManager, not IsManager, goes into the request here. The publish-count and
            // publish-list methods further down read IsManager instead.
            var isManager = UserDefaultsManager.IsAdminOrManager;
            // The adapter packs the location, the current user's employee id, the role flag and
            // the nullable window into one request object. That object is sent as the body, and no
            // key/value pairs are sent.
            var info = ScheduleShiftsAdapter.Map(locationId, UserDefaultsManager.CurrentUserEmployeeId, isManager, startTime, endTime);
            var response = await CustomSendAsync<AvailabilitiesAndShiftsModel>(EndpointName.FirstEndpoints.GetLocationShifts, null, info);
            // Only Shifts is replaced, and the rest of the reply is returned as received. For
            // example, with locationId 7 and returned shifts at locations 7, 7 and 9, the list
            // keeps the two shifts at 7.
            response.Shifts = response.Shifts.Where(s => s.LocationID == locationId).ToList();
            return response;
        }

        /// <summary>
        /// Requests one page of a customer's shifts for an employee between two instants. The page
        /// size comes from Constants.PAGINATION_PAGE_SIZE, so callers choose only which page to
        /// fetch.
        /// </summary>
        public async Task<Pagination<EmployeeShiftModel>> GetManagerShiftsByCustomer(int customerId, int employeeId, DateTime startTime, DateTime endTime, int currentPage)
        {
            // The role flag is sent as "True" or "False", which is bool.ToString() output.
            var isManager = UserDefaultsManager.IsAdminOrManager;
            var parameters = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("CustomerId", customerId.ToString()),
                new KeyValuePair<string, string>("EmployeeId", employeeId.ToString()),
                new KeyValuePair<string, string>("StartDate", startTime.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("EndDate", endTime.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("IsAdmin", isManager.ToString()),
                new KeyValuePair<string, string>("CurrentPage", currentPage.ToString()),
                new KeyValuePair<string, string>("PageSize", Constants.PAGINATION_PAGE_SIZE.ToString())
            };

            return await CustomSendAsync<Pagination<EmployeeShiftModel>>(EndpointName.FirstEndpoints.GetManagerShiftsByCustomer, parameters);
        }

        /// <summary>
        /// Fetches extra detail for one scheduled shift as seen for a given person and company. All
        /// three ids are sent exactly as passed.
        /// </summary>
        public async Task<ScheduleShiftSupplementaryContext> GetScheduleShiftSupplementaryDetails(int scheduleShiftId, int personId, int companyId)
        {
            var parameters = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("ScheduleShiftId", scheduleShiftId.ToString()),
                new KeyValuePair<string, string>("PersonId", personId.ToString()),
                new KeyValuePair<string, string>("CompanyId", companyId.ToString())
            };

            return await CustomSendAsync<ScheduleShiftSupplementaryContext>(EndpointName.FirstEndpoints.GetScheduleShiftSupplementaryDetails, parameters);
        }

        /// <summary>
        /// Fetches supplementary detail for a shared shift, identified only by its schedule shift
        /// id.
        /// </summary>
        public async Task<SharedShiftContext> GetSharedShiftSupplementaryDetails(int scheduleShiftId)
        {
            var paramters = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("ScheduleShiftId", scheduleShiftId.ToString())
            };

            return await CustomSendAsync<SharedShiftContext>(EndpointName.FirstEndpoints.GetSharedShiftSupplementaryDetails, paramters);
        }

        /// <summary>
        /// Creates a shift from the caller's info plus three notification switches (email, SMS,
        /// in-app). All three default to false, so no channel is requested unless the caller asks
        /// for one.
        /// </summary>
        public async Task<EmployeeShiftModel> SaveShiftv2(ScheduleShiftInfoRequestModel info, bool isEmail = false, bool isSMS = false, bool isNotif = false)
        {
            var request = ScheduleShiftsAdapter.MapToScheduleRequest(info, isEmail, isSMS, isNotif);
            // Only the scheduleShift member of the mapped request is sent. UpdateShift and
            // UnpublishShift send the whole mapped object instead.
            var response = await CustomSendAsync<EmployeeShiftModel>(EndpointName.FirstEndpoints.SaveShiftv2, null, request.scheduleShift);
            return response;
        }

        /// <summary>
        /// Sends the complete mapped request to the update endpoint. The mapping is identical to
        /// UnpublishShift, and only the endpoint differs.
        /// </summary>
        public async Task<EmployeeShiftModel> UpdateShift(ScheduleShiftInfoRequestModel info, bool isEmail = false, bool isSMS = false, bool isNotif = false)
        {
            var request = ScheduleShiftsAdapter.MapToScheduleRequest(info, isEmail, isSMS, isNotif);
            return await CustomSendAsync<EmployeeShiftModel>(EndpointName.FirstEndpoints.UpdateShift, null, request);
        }

        /// <summary>
        /// Uses the same mapping as UpdateShift but targets the endpoint that updates the shift and
        /// also unpublishes it in one call.
        /// </summary>
        public async Task<EmployeeShiftModel> UnpublishShift(ScheduleShiftInfoRequestModel info, bool isEmail = false, bool isSMS = false, bool isNotif = false)
        {
            var request = ScheduleShiftsAdapter.MapToScheduleRequest(info, isEmail, isSMS, isNotif);
            return await CustomSendAsync<EmployeeShiftModel>(EndpointName.FirstEndpoints.UpdateAndUnpublishShift, null, request);
        }

        /// <summary>
        /// Gets the notes for the calendar day of startTime at one location.
        /// </summary>
        public async Task<List<ScheduleNoteModel>> GetDayNotes(int locationId, DateTime startTime)
        {
            // The end bound is built from startTime's year, month and day at 23:59:59, while the
            // start keeps its own time of day. A start of 14:30 therefore gives a window from
            // 14:30 to 23:59:59 on that same day.
            var request = ScheduleShiftsAdapter.Map(locationId, startTime, new DateTime(startTime.Year, startTime.Month, startTime.Day, 23, 59, 59));
            var response = await CustomSendAsync<List<ScheduleNoteModel>>(EndpointName.FirstEndpoints.GetDayNotes, null, request);
            return response;
        }

        /// <summary>
        /// Posts a new note. The caller gets only the response's IsSuccessStatusCode, so no
        /// server-assigned id or body comes back from this method.
        /// </summary>
        public async Task<bool> AddDayNote(ScheduleNoteModel model)
        {
            var response = await CustomSendAsync(EndpointName.FirstEndpoints.AddDayNote, null, model);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends the edited note as the body and reports only whether the status code indicated
        /// success.
        /// </summary>
        public async Task<bool> UpdateDayNote(ScheduleNoteModel model)
        {
            var response = await CustomSendAsync(EndpointName.FirstEndpoints.UpdateDayNote, null, model);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes a note by id. The id travels as a key/value pair and the body argument is null,
        /// which is the reverse of AddDayNote and UpdateDayNote.
        /// </summary>
        public async Task<bool> DeleteDayNote(int scheduleNoteId)
        {
            var parameters = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("ScheduleNoteId", scheduleNoteId.ToString())
            };
            var response = await CustomSendAsync(EndpointName.FirstEndpoints.DeleteDayNote, parameters, null);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes a shift. The reject reason and the three notification switches are packed into
        /// one body object. The method returns true only when the response status code reports
        /// success.
        /// </summary>
        public async Task<bool> DeleteShift(int scheduleShiftId, string rejectReason, bool isEmail, bool isSms, bool hasNotification)
        {
            MobileShiftDeleteRequest request = new MobileShiftDeleteRequest()
            {
                ScheduleShiftId = scheduleShiftId,
                IsEmail = isEmail,
                IsNotification = hasNotification,
                IsSMS = isSms,
                RejectReason = rejectReason
            };
            var response = await CustomSendAsync(EndpointName.FirstEndpoints.DeleteShift, null, request);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Searches one page of employees or subcontractors who match the text, role template, site
        /// and shift start.
        /// </summary>
        public async Task<Pagination<ShiftEmployeeOrSubcontractor>> GetEmployeesByShiftDetailsV2(string searchText, Nullable<int> roleTemplateId,
                                                                                                  int siteId, DateTime startShift, int currentPage)
        {
            // A missing role template is sent as 0. A null roleTemplateId therefore arrives as
            // RoleTemplateId=0.
            var roleId = roleTemplateId ?? 0;
            // The page size here is the literal 25 rather than Constants.PAGINATION_PAGE_SIZE. The
            // company id comes from the signed-in user, not from an argument.
            var parameters = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("SearchText", searchText),
                new KeyValuePair<string, string>("RoleTemplateId", roleId.ToString()),
                new KeyValuePair<string, string>("CompanyId", UserDefaultsManager.CurrentUserCompanyId.ToString()),
                new KeyValuePair<string, string>("SiteId", siteId.ToString()),
                new KeyValuePair<string, string>("CurrentPage", currentPage.ToString()),
                new KeyValuePair<string, string>("PageSize", 25.ToString()),
                new KeyValuePair<string, string>("startShift", startShift.ToString()),
                new KeyValuePair<string, string>("endShift", startShift.ToString()),
            };
            var response = await CustomSendAsync<Pagination<ShiftEmployeeOrSubcontractor>>(EndpointName.FirstEndpoints.GetEmployeesByShiftDetailsV2, parameters);
            return response;
        }

        /// <summary>
        /// Posts the caller's prepared request object unchanged and returns the conflict
        /// information the server reports for it.
        /// </summary>
        public async Task<ScheduleEmployeeInfo> GetMobileShiftConflict(ShiftEmployeesRequest request)
        {
            var response = await CustomSendAsync<ScheduleEmployeeInfo>(EndpointName.FirstEndpoints.GetMobileShiftConflict, null, request);
            return response;
        }

        /// <summary>
        /// Returns the employee's worked hours as a decimal for the given week bounds. Both bounds
        /// use the shared request date format.
        /// </summary>
        public async Task<decimal> GetEmployeeWorkHours(int employeeId, DateTime startWeekDateTime, DateTime endWeekDateTime)
        {
            var parameters = new KeyValuePair<string, string>[]
            {
                 new KeyValuePair<string, string>("EmployeeId", employeeId.ToString()),
                 new KeyValuePair<string, string>("StartDateTime", startWeekDateTime.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                 new KeyValuePair<string, string>("EndDateTime", endWeekDateTime.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT))
            };
            return await CustomSendAsync<decimal>(EndpointName.FirstEndpoints.GetEmployeeWorkHours, parameters);
        }

        /// <summary>
        /// Sends no pairs and no body and returns the list of leave entry types.
        /// </summary>
        public async Task<List<TimesheetEntryType>> GetLeaveTypes()
        {
            var response = await CustomSendAsync<List<TimesheetEntryType>>(EndpointName.FirstEndpoints.GetLeaveTypes, null);
            return response;
        }

        /// <summary>
        /// Builds one leave update that stamps the same reason, leave type and notified manager
        /// onto every new and every updated leave. The leave models passed in are changed in place
        /// before sending. notifiedManager must not be null, because its ID is read straight away.
        /// </summary>
        public async Task<List<LeaveRequestModel>> SaveLeaveRequest(DateTime startDate, DateTime endDate, List<LeaveRequestModel> newLeaves,
                                                                    List<LeaveRequestModel> updateLeaves, List<CalendarEventModel> updatedCalendarEventModels,
                                                                    EmployeeDto notifiedManager, string reason, int leaveType)
        {
            // Added always starts empty and stays empty here. AddedLeaves starts empty and is
            // filled from newLeaves. UpdatedLeaves is the caller's own updateLeaves list, not a
            // copy.
            var info = new UpdateLeaveRequestModel
            {
                StartTime = startDate,
                EndTime = endDate,
                Approver = notifiedManager.ID,
                Added = new List<CalendarEventModel>(),
                Updated = updatedCalendarEventModels,
                AddedLeaves = new List<LeaveRequestModel>(),
                UpdatedLeaves = updateLeaves
            };


            // Each new leave gets a fresh TimeOffRequest that carries the reason, the manager as
            // the only assigned manager, and the manager's id as approver. The leave type is
            // written to both TimeSheetEntryTypeID and LeaveType.
            foreach (LeaveRequestModel requestInfo in newLeaves)
            {
                var timeOffRequestInfo = new TimeOffRequest();
                timeOffRequestInfo.Reason = reason;
                timeOffRequestInfo.AssignedManagers = new List<EmployeeDto> { notifiedManager };
                timeOffRequestInfo.ApproverID = notifiedManager.ID;
                requestInfo.TimeOffRequest = timeOffRequestInfo;
                requestInfo.TimeSheetEntryTypeID = leaveType;
                requestInfo.LeaveType = leaveType;
                info.AddedLeaves.Add(requestInfo);
            }

            // Updated leaves reuse their existing TimeOffRequest, so each one must already have
            // one, or a NullReferenceException is thrown. Unlike new leaves, their ApproverID is
            // left as it was.
            foreach (LeaveRequestModel requestInfo in info.UpdatedLeaves)
            {
                requestInfo.TimeOffRequest.Reason = reason;
                requestInfo.TimeSheetEntryTypeID = leaveType;
                requestInfo.LeaveType = leaveType;
                requestInfo.TimeOffRequest.AssignedManagers = new List<EmployeeDto> { notifiedManager };
            }

            // The server's reply, a list of leave models, is returned as is.
            var response = await CustomSendAsync<List<LeaveRequestModel>>(EndpointName.FirstEndpoints.SaveLeaveRequest, null, info);

            return response;
        }


        /// <summary>
        /// Fetches leave detail for the given company id.
        /// </summary>
        public async Task<LeaveDetail> GetLeaveDetail(int companyId)
        {
            var parameters = new KeyValuePair<string, string>[]
            {
                 new KeyValuePair<string, string>("CompanyId", companyId.ToString())
            };
            return await CustomSendAsync<LeaveDetail>(EndpointName.FirstEndpoints.GetLeaveDetail, parameters);
        }

        /// <summary>
        /// Counts the shifts that could be published to subcontractors in a date range. customerId
        /// is sent under the key LocationId. The company and employee come from the signed-in user,
        /// and customerGroupId is not sent.
        /// </summary>
        public async Task<int> GetPublishToSubcontractorCount(int customerId, int customerGroupId, DateTime startDate, DateTime endDate)
        {
            // IsManager decides ShowManageOnly, so a user who is a manager sends True.
            var isManager = UserDefaultsManager.IsManager;
            var parameters = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("CompanyId", UserDefaultsManager.CurrentUserCompanyId.ToString()),
                new KeyValuePair<string, string>("LocationId", customerId.ToString()),
                new KeyValuePair<string, string>("StartDate", startDate.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("EndDate", endDate.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("UserEmployeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()),
                new KeyValuePair<string, string>("ShowManageOnly", isManager.ToString()),
            };
            return await CustomSendAsync<int>(EndpointName.FirstEndpoints.GetPublishToSubcontractorCount, parameters);
        }

        /// <summary>
        /// Builds the same parameter set as the subcontractor count and differs only in the
        /// endpoint, which counts shifts that could be published to customers.
        /// </summary>
        public async Task<int> GetPublishToCustomerCount(int customerId, int customerGroupId, DateTime startDate, DateTime endDate)
        {
            var isManager = UserDefaultsManager.IsManager;
            var parameters = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("CompanyId", UserDefaultsManager.CurrentUserCompanyId.ToString()),
                new KeyValuePair<string, string>("LocationId", customerId.ToString()),
                new KeyValuePair<string, string>("StartDate", startDate.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("EndDate", endDate.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("UserEmployeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()),
                new KeyValuePair<string, string>("ShowManageOnly", isManager.ToString()),
            };
            return await CustomSendAsync<int>(EndpointName.FirstEndpoints.GetPublishToCustomerCount, parameters);
        }

        /// <summary>
        /// Uses the same parameters as GetPublishToCustomerCount but returns the shifts themselves
        /// as SubbySharingShift items instead of a count.
        /// </summary>
        public async Task<List<SubbySharingShift>> GetPublishToCustomerList(int customerId, int customerGroupId, DateTime startDate, DateTime endDate)
        {
            var isManager = UserDefaultsManager.IsManager;
            var parameters = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("CompanyId", UserDefaultsManager.CurrentUserCompanyId.ToString()),
                new KeyValuePair<string, string>("LocationId", customerId.ToString()),
                new KeyValuePair<string, string>("StartDate", startDate.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("EndDate", endDate.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("UserEmployeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()),
                new KeyValuePair<string, string>("ShowManageOnly", isManager.ToString()),
            };
            return await CustomSendAsync<List<SubbySharingShift>>(EndpointName.FirstEndpoints.GetPublishToCustomerList, parameters);
        }

        /// <summary>
        /// Lists the shifts available for publishing to subcontractors. The parameters match the
        /// other three publish methods, including LocationId taken from customerId.
        /// </summary>
        public async Task<List<SubbySharingShift>> GetPublishToSubcontractorList(int customerId, int customerGroupId, DateTime startDate, DateTime endDate)
        {
            var isManager = UserDefaultsManager.IsManager;
            var parameters = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("CompanyId", UserDefaultsManager.CurrentUserCompanyId.ToString()),
                new KeyValuePair<string, string>("LocationId", customerId.ToString()),
                new KeyValuePair<string, string>("StartDate", startDate.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("EndDate", endDate.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("UserEmployeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()),
                new KeyValuePair<string, string>("ShowManageOnly", isManager.ToString()),
            };
            return await CustomSendAsync<List<SubbySharingShift>>(EndpointName.FirstEndpoints.GetPublishToSubcontractorList, parameters);
        }

        /// <summary>
        /// Posts the caller's share request as the body and reports only whether the status code
        /// indicated success.
        /// </summary>
        public async Task<bool> ShareToSubcontractor(ShareToSubcontractorRequest requestParameters)
        {
            var response = await CustomSendAsync(EndpointName.FirstEndpoints.ShareToSubcontractor, null, requestParameters);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Same shape as ShareToSubcontractor, but the request type and endpoint are for publishing
        /// to a customer.
        /// </summary>
        public async Task<bool> ShareToCustomer(ShiftPublishToCustomerRequest requestParameters)
        {
            var response = await CustomSendAsync(EndpointName.FirstEndpoints.ShareToCustomer, null, requestParameters);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Fetches the default rate for one customer at one site, with both ids sent as key/value
        /// pairs.
        /// </summary>
        public async Task<CustomerRate> GetDefaultCustomerRate(int customerId, int siteId)
        {
            var parameters = new KeyValuePair<string, string>[]
            {
                 new KeyValuePair<string, string>("CustomerId", customerId.ToString()),
                 new KeyValuePair<string, string>("SiteId", siteId.ToString())
            };
            return await CustomSendAsync<CustomerRate>(EndpointName.FirstEndpoints.GetDefaultCustomerRate, parameters);
        }

        /// <summary>
        /// Pages through a customer's rates at a site, filtered by searchText. The page size again
        /// comes from Constants.PAGINATION_PAGE_SIZE.
        /// </summary>
        public async Task<Pagination<CustomerRate>> GetCustomerRates(string searchText, int customerId, int siteId, int currentPage)
        {
            var parameters = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("SearchText", searchText),
                new KeyValuePair<string, string>("CustomerId", customerId.ToString()),
                new KeyValuePair<string, string>("SiteId", siteId.ToString()),
                new KeyValuePair<string, string>("CurrentPage", currentPage.ToString()),
                new KeyValuePair<string, string>("PageSize", Constants.PAGINATION_PAGE_SIZE.ToString())
            };
            return await CustomSendAsync<Pagination<CustomerRate>>(EndpointName.FirstEndpoints.GetCustomerRates, parameters);
        }

        /// <summary>
        /// Asks for the default pay group for an employee at a site. The shift start time is part
        /// of the request, so the same employee and site can resolve differently for different
        /// start times.
        /// </summary>
        public async Task<PayGroup> GetDefaultPayGroupOption(int siteId, int employeeId, DateTime shiftStartDateTime)
        {
            var parameters = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("SiteId", siteId.ToString()),
                new KeyValuePair<string, string>("EmployeeId", employeeId.ToString()),
                new KeyValuePair<string, string>("ShiftStartTime", shiftStartDateTime.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT))
            };
            return await CustomSendAsync<PayGroup>(EndpointName.FirstEndpoints.GetDefaultPayGroupOption, parameters);
        }

        /// <summary>
        /// Uses an endpoint from the SecondEndpoints group whose URL is a format template. The
        /// signed-in company id, the employee id and the value true are placed into it in that
        /// order before sending. searchText and currentPage are not used.
        /// </summary>
        public async Task<List<PayGroup>> GetPayGroupOptions(string searchText, int currentPage)
        {
            var endpoint = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.GetPayGroupOptions);
            // The formatted URL is written back into the same endpoint object that GetEndPoint
            // returned, and that object is then passed to CustomSendAsync.
            endpoint.URL = string.Format(endpoint.URL, UserDefaultsManager.CurrentUserCompanyId, UserDefaultsManager.CurrentUserEmployeeId, true);
            return await CustomSendAsync<List<PayGroup>>(endpoint, null);
        }


        /// <summary>
        /// Wraps one shift detail in a single-element array, together with the week bounds and the
        /// signed-in company and employee. It asks the server whether that shift goes over maximum
        /// hours.
        /// </summary>
        public async Task<ShiftExcessMaximumHour> GetShiftExcessHour(DateTime weekStart, DateTime weekEnd, ShiftMaxHourDetailDTO shiftMaxHourDetailDTO)
        {
            var request = new GetShiftExcessHourRequest
            {
                WeekStart = weekStart,
                WeekEnd = weekEnd,
                CompanyId = UserDefaultsManager.CurrentUserCompanyId,
                EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                Shifts = new ShiftMaxHourDetailDTO[]
                {
                    shiftMaxHourDetailDTO
                }
            };

            // The server answers with a list. Only its first entry is returned, and when the list
            // is empty FirstOrDefault yields null.
            return (await CustomSendAsync<List<ShiftExcessMaximumHour>>(EndpointName.SecondEndpoints.GetShiftExcessHour, null, request)).FirstOrDefault();
        }

        /// <summary>
        /// Checks critical compliance for an employee, role template and time window. The role
        /// template id is sent under the key complianceRoletemplateId, and the endpoint is named
        /// GetEmployeeCriticalComplianceStatus.
        /// </summary>
        public async Task<CriticalComplianceStatus> GetCriticalComplianceStatus(int employeeId, int roleTemplateId, DateTime startTime, DateTime endTime)
        {

            var parameters = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("employeeId", employeeId.ToString()),
                new KeyValuePair<string, string>("complianceRoletemplateId", roleTemplateId.ToString()),
                new KeyValuePair<string, string>("startTime", startTime.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("endTime", endTime.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT))
            };
            return await CustomSendAsync<CriticalComplianceStatus>(EndpointName.FirstEndpoints.GetEmployeeCriticalComplianceStatus, parameters);
        }


        /// <summary>
        /// Gathers a shift's supplementary detail, such as its week, times, break minutes, site,
        /// position and pay group, into one key/value request against the SecondEndpoints group.
        /// </summary>
        public async Task<ShiftSupplementaryDetail> GetMobileShiftSupplementaryDetail(int companyId, DateTime weekStart,
                                                                                      DateTime weekEnd, int shiftId,
                                                                                      int employeeId, DateTime startTime,
                                                                                      DateTime endTime, int BreakMins,
                                                                                      int siteId, int? sitePositionId,
                                                                                      int? paygroupId)
        {
            // Nullable position and pay group ids are sent as pairs with a null value when absent
            // rather than being left out. The key list holds both the companyId argument and the
            // signed-in user's company id.
            var parameters = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("companyId", companyId.ToString()),
                new KeyValuePair<string, string>("weekend", weekEnd.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("weekStart", weekStart.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("shiftId", shiftId.ToString()),
                new KeyValuePair<string, string>("employeeId", employeeId.ToString()),
                new KeyValuePair<string, string>("companyId", UserDefaultsManager.CurrentUserCompanyId.ToString()),
                new KeyValuePair<string, string>("starttime", startTime.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("endtime", endTime.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("breakmins", BreakMins.ToString()),
                new KeyValuePair<string, string>("siteId", siteId.ToString()),
                new KeyValuePair<string, string>("sitePositionId", sitePositionId.HasValue ? sitePositionId.Value.ToString() : null),
                new KeyValuePair<string, string>("paygroupId", paygroupId.HasValue ? paygroupId.Value.ToString() : null),
            };
            return await CustomSendAsync<ShiftSupplementaryDetail>(EndpointName.SecondEndpoints.GetShiftSupplementaryDetails, parameters);
        }

        /// <summary>
        /// Fetches detail for one shift as it applies to a specific subcontractor within a company.
        /// The keys are lower camel case, as in the other SecondEndpoints calls.
        /// </summary>
        public async Task<SubContractorShiftDetail> GetSubContractorSupplementaryDetails(int scheduleShiftId, int subContractorId, int companyId)
        {
            var parameters = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("scheduleShiftId", scheduleShiftId.ToString()),
                new KeyValuePair<string, string>("subContractorId", subContractorId.ToString()),
                new KeyValuePair<string, string>("companyId", companyId.ToString())
            };
            return await CustomSendAsync<SubContractorShiftDetail>(EndpointName.SecondEndpoints.GetSubContractorSupplementaryDetails, parameters);
        }
    }
}
