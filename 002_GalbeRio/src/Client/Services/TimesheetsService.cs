/*
 * Gives the client access to timesheet data. Most methods send one request through
 * BaseService.CustomSendAsync, mapping a location and date range into a body with
 * ScheduleShiftsAdapter or TimesheetAdapter, then convert the reply into TimesheetEntry lists, ids
 * or success flags. GetTimesheets is a synchronous aggregator. It starts five fetches on
 * thread-pool tasks, blocks until they finish, stores each list sorted by start time in a
 * Timesheets model, and swallows any exception. Published shifts come from the IScheduleService
 * resolved through Xamarin's DependencyService, so that service must be registered first. Several
 * methods read bodies with blocking .Result calls and return empty objects or 0 on a non-OK
 * status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GalbeRio.Client.Services
{
    using GalbeRio.Client.Adapters;
    using GalbeRio.Client.Interfaces;
    using GalbeRio.Common;
    using GalbeRio.Common.Models;

    public class TimesheetsService : BaseService, ITimesheetService
    {
        public async Task<List<TimesheetEntry>> GetApprovedTimesheets(int locationId, DateTime startTime, DateTime endTime)
        {
            RequestByLocationModel model = ScheduleShiftsAdapter.Map(locationId, startTime, endTime);
            // Approved entries arrive already as TimesheetEntry, so no adapter step is needed,
            // unlike the unapproved and staff lists.
            return await CustomSendAsync<List<TimesheetEntry>>(GalbeRio.Client.BaseHttpClient.EndpointName.FirstEndpoints.GetApprovedTimeSheets, null, model);
        }

        public async Task<List<TimesheetEntry>> GetUnApprovedTimesheets(int locationId, DateTime startTime, DateTime endTime)
        {
            RequestByLocationModel model = ScheduleShiftsAdapter.Map(locationId, startTime, endTime);

            // This endpoint returns EmployeeTimesheetModel records, which TimesheetAdapter.Map
            // converts into the TimesheetEntry shape used by the other lists.
            var result = await CustomSendAsync<List<EmployeeTimesheetModel>>(GalbeRio.Client.BaseHttpClient.EndpointName.FirstEndpoints.GetUnApprovedTimeSheets, null, model);

            return TimesheetAdapter.Map(result);
        }
        /// <summary>
        /// Builds TimesheetEntry rows from the location's scheduled shifts rather than from
        /// timesheets; a null schedule response yields an empty list, not null.
        /// </summary>
        private async Task<List<TimesheetEntry>> GetTimesheetsByPublishedShifts(int locationId, DateTime startTime, DateTime endTime)
        {
            List<TimesheetEntry> timesheets = new List<TimesheetEntry>();
            var response = await DependencyService.Get<IScheduleService>()
                .GetLocationShifts(locationId, startTime, endTime);

            if (response == null) return timesheets;

            // published
            var publish = response.Shifts.Where(s => s.PublishedShiftId.HasValue);
            // Only shifts with a PublishedShiftId reach this point. A missing EmployeeID becomes 0
            // through GetValueOrDefault, and a null SitePosition leaves both site fields null.
            timesheets.AddRange(publish.Select(publishShift =>
            new TimesheetEntry
            {
                EmployeeId = publishShift.EmployeeID.GetValueOrDefault(),
                StartTime = publishShift.StartTime,
                EndTime = publishShift.EndTime,
                BreakMinutes = publishShift.BreakMinutes,
                EmployeeFirst = publishShift.FirstName,
                EmployeeLast = publishShift.LastName,
                Employee = publishShift.Employee,
                LocationId = publishShift.LocationID,
                PublishedShiftId = publishShift.PublishedShiftId,
                PositionName = publishShift.PositionName,
                PositionId = publishShift.PositionID,
                SitePositionId = publishShift.SitePosition?.SitePositionId,
                SitePositionName = publishShift.SitePosition?.Name
            }));

            return timesheets;
        }

        /// <summary>
        /// Blocks the calling thread until the fetches complete. The returned model is never null,
        /// but any of its lists may be unset after a failure.
        /// </summary>
        public Timesheets GetTimesheets(int locationId, DateTime startTime, DateTime endTime)
        {
            Timesheets model = new Timesheets();
            try
            {
                // Widens the range to whole days. For example, a start of 14:30 on 3 March becomes
                // 00:00:00 that day, and an end of 09:00 on 5 March becomes 23:59:59 that day.
                DateTime startDate = new DateTime(startTime.Year, startTime.Month, startTime.Day, 0, 0, 0);
                DateTime endDate = new DateTime(endTime.Year, endTime.Month, endTime.Day, 23, 59, 59);

                // Task.Run starts each async call on the thread pool, so the calls run
                // concurrently and their continuations do not need the caller's context while Wait
                // blocks below.
                Task<List<TimesheetEntry>> getapprovedTimesheetsTask = Task.Run(() => GetApprovedTimesheets(locationId, startDate, endDate));
                Task<List<TimesheetEntry>> getunapprovedTimesheetsTask = Task.Run(() => GetUnApprovedTimesheets(locationId, startDate, endDate));
                Task<List<TimesheetEntry>> getstaffTimesheetEntriesTask = Task.Run(() => GetStaffTimesheetEntries(locationId, startDate, endDate));
                Task<List<TimesheetEntry>> getpublishedShiftsTask = Task.Run(() => GetTimesheetsByPublishedShifts(locationId, startDate, endDate));
                // The time-clock fetch receives only the start day, not the end of the range.
                Task<List<TimesheetEntry>> getTimeClockEntriesTask = Task.Run(() => GetTimeclockEntries(locationId, startDate));

                // If any of these four tasks faults, Wait throws an AggregateException before any
                // list is assigned, and the empty catch returns the model with no lists set by
                // this method.
                Task.WhenAll(getapprovedTimesheetsTask, getunapprovedTimesheetsTask, getstaffTimesheetEntriesTask, getpublishedShiftsTask).Wait();
                model.Entries = getapprovedTimesheetsTask.Result;
                model.UnapprovedEntries = getunapprovedTimesheetsTask.Result;

                model.StaffEntries = getstaffTimesheetEntriesTask.Result;

                model.PublishedShifts = getpublishedShiftsTask.Result;

                // The time-clock task is not part of the WhenAll above; reading Result here waits
                // for it separately, and a fault in it also ends up in the empty catch.
                model.EntriesWithTimeClocks = getTimeClockEntriesTask.Result;

                // Each list is null-checked before sorting because a fetch may yield null. OrderBy
                // is stable, so entries with equal StartTime keep their server order.
                if (model.Entries != null)
                {
                    model.Entries = model.Entries.OrderBy(t => t.StartTime).ToList();
                }
                if (model.UnapprovedEntries != null)
                {
                    model.UnapprovedEntries = model.UnapprovedEntries.OrderBy(t => t.StartTime).ToList();
                }
                if (model.StaffEntries != null)
                {
                    model.StaffEntries = model.StaffEntries.OrderBy(t => t.StartTime).ToList();
                }
                if (model.PublishedShifts != null)
                {
                    model.PublishedShifts = model.PublishedShifts.OrderBy(t => t.StartTime).ToList();
                }
                if (model.EntriesWithTimeClocks != null)
                {
                    model.EntriesWithTimeClocks = model.EntriesWithTimeClocks.OrderBy(t => t.StartTime).ToList();
                }
            }
            catch
            {
            }

            // The model is returned even after an exception; lists not yet assigned keep whatever
            // values Timesheets starts with.
            return model;
        }

        public async Task<List<TimeSheetNote>> GetTimeSheetNotes(int timeSheetEntryId)
        {
            KeyValuePair<string, string>[] parameters =
            {
                new KeyValuePair<string, string>("timeSheetEntryId", timeSheetEntryId.ToString())
            };

            // The entry id is sent as a query value, and the typed note list is returned without
            // any status check in this method.
            return await CustomSendAsync<List<TimeSheetNote>>(GalbeRio.Client.BaseHttpClient.EndpointName.FirstEndpoints.GetTimeSheetNotes, parameters);
        }

        public async Task<List<TimesheetEntry>> GetStaffTimesheetEntries(int locationId, DateTime startTime, DateTime endTime)
        {
            RequestByLocationModel model = ScheduleShiftsAdapter.Map(locationId, startTime, endTime);
            // The staff list uses the same location-range body as the approved and unapproved
            // lists and is mapped the same way as the unapproved one.
            var result = await CustomSendAsync<List<EmployeeTimesheetModel>>(GalbeRio.Client.BaseHttpClient.EndpointName.FirstEndpoints.GetStaffTimesheetEntries, null, model);

            return TimesheetAdapter.Map(result);
        }

        public async Task<CustomResponseMessage> SaveTimesheet(EmployeeTimesheetModel model)
        {

            HttpResponseMessage response = await CustomSendAsync(GalbeRio.Client.BaseHttpClient.EndpointName.FirstEndpoints.SaveTimesheet, null, model);
            // The body is read with a blocking .Result inside this async method.
            string resultString = response.Content.ReadAsStringAsync().Result;
            CustomResponseMessage msg = new CustomResponseMessage();
            msg.StatusCode = (int)response.StatusCode;
            // An empty body is reported as the text OK whatever the status code. For example, a
            // 500 with no body gives StatusCode 500 and Content "OK", so callers must check
            // StatusCode.
            if (resultString.Equals(string.Empty))
            {
                resultString = "OK";
            }
            msg.Content = resultString;
            return msg;
        }

        public async Task<List<TimesheetEntryType>> GetTimesheetEntryTypes()
        {
            Dictionary<string, string> timesheetTypes = await CustomSendAsync<Dictionary<string, string>>(GalbeRio.Client.BaseHttpClient.EndpointName.FirstEndpoints.GetTimesheetEntryTypes);
            // Each key must be a numeric string within the Int16 range: a key such as "40000"
            // makes Convert.ToInt16 throw OverflowException, and a non-numeric key throws
            // FormatException. A null dictionary makes Select throw.
            return timesheetTypes.Select(pair => new TimesheetEntryType { Id = Convert.ToInt16(pair.Key), Description = pair.Value }).ToList();
        }

        public async Task DeleteTimesheet(int timesheetId)
        {
            KeyValuePair<string, string>[] parameters =
            {
                new KeyValuePair<string, string>("TimesheetId", timesheetId.ToString())
            };

            // The response is not inspected, so this method completes normally whatever status the
            // server returns, unless CustomSendAsync itself throws.
            var result = await CustomSendAsync(GalbeRio.Client.BaseHttpClient.EndpointName.FirstEndpoints.DeleteTimesheet, parameters);
        }


        public async Task<TimesheetEntry> UpdateTimesheet(TimesheetEntry timesheet)
        {
            // An entry type of 0 is replaced with 1 before mapping; this changes the caller's
            // object as well as the request.
            if (timesheet.TimesheetEntryType == 0)
            {
                timesheet.TimesheetEntryType = 1;
            }

            var q = TimesheetAdapter.TimesheetMap(timesheet);
            return await CustomSendAsync<TimesheetEntry>(GalbeRio.Client.BaseHttpClient.EndpointName.FirstEndpoints.UpdateTimesheet, null, q);
        }

        public async Task<EmployeeShiftsAndTimesheets> GetMyTimesheets(DateTime startTime, DateTime endTime)
        {
            // The period sent to the server is derived from startTime alone by
            // TimesheetAdapter.Map.
            PeriodRequestModel model = TimesheetAdapter.Map(startTime);
            var response = await CustomSendAsync(GalbeRio.Client.BaseHttpClient.EndpointName.FirstEndpoints.GetMyTimeSheets, null, model);

            // Any status other than 200, including 201 or 204, yields an empty
            // EmployeeShiftsAndTimesheets rather than null or an exception.
            if ((int)response.StatusCode == (int)HttpStatusCode.OK)
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<EmployeeShiftsAndTimesheets>(response.Content.ReadAsStringAsync().Result);
            }

            return new EmployeeShiftsAndTimesheets();
        }

        public async Task<List<EmployeeShiftsAndTimesheets>> GetMyTimesheetsV2(DateTime startTime, DateTime endTime, int employeeId, int personId, int companyId)
        {
            // All ids come from the arguments here, not from UserDefaultsManager, and both week
            // bounds use the date-time request format.
            KeyValuePair<string, string>[] parameters =
            {
                new KeyValuePair<string, string>("startweek", startTime.ToString(GalbeRio.Common.Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("endweek", endTime.ToString(GalbeRio.Common.Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("employeeid", employeeId.ToString()),
                new KeyValuePair<string, string>("personId", personId.ToString()),
                new KeyValuePair<string, string>("companyId", companyId.ToString())
            };

            var response = await CustomSendAsync<List<EmployeeShiftsAndTimesheets>>(GalbeRio.Client.BaseHttpClient.EndpointName.FirstEndpoints.GetMyTimeSheetsV2, parameters);
            return response;
        }

        public async Task<int> AddUpdateEmployeeEntry(EmployeeTimesheetModel model)
        {
            // Stays 0 when the status is neither 200 nor 201 or when the body deserializes to
            // null, so callers can treat 0 as "no id returned".
            int employeeTimesheetEntryId = 0;

            var response = await CustomSendAsync(GalbeRio.Client.BaseHttpClient.EndpointName.FirstEndpoints.AddUpdateEmployeeEntry, null, model);

            // The body is parsed only when the status is 200 or 201.
            EmployeeTimesheetModel returnedModel = null;

            if ((int)response.StatusCode == (int)HttpStatusCode.OK || (int)response.StatusCode == (int)HttpStatusCode.Created)
            {
                returnedModel = Newtonsoft.Json.JsonConvert.DeserializeObject<EmployeeTimesheetModel>(response.Content.ReadAsStringAsync().Result);
                if (returnedModel != null)
                {
                    // Id.Value throws InvalidOperationException if the returned model carries no
                    // Id.
                    employeeTimesheetEntryId = returnedModel.Id.Value;
                }
            }

            return employeeTimesheetEntryId;
        }

        public async Task<bool> DeleteEmployeeTimesheetEntry(int employeeTimesheetEntryId)
        {
            // The entry id is substituted into the endpoint URL with string.Format instead of
            // being sent as a query value, which is why both the parameters and the body passed
            // below are null.
            var endpoint = BaseHttpClient.Endpoints.GetEndPoint(GalbeRio.Client.BaseHttpClient.EndpointName.FirstEndpoints.DeleteEmployeeTimesheetEntry);
            endpoint.URL = string.Format(endpoint.URL, employeeTimesheetEntryId.ToString());

            var result = await CustomSendAsync(endpoint, null, null);

            return result.IsSuccessStatusCode;
        }

        public async Task<List<TimesheetEntry>> GetTimeclockEntries(int locationId, DateTime startDate)
        {
            // startDay uses the date-only request format, unlike the date-time format used by the
            // other date queries in this class.
            KeyValuePair<string, string>[] parameters =
           {
                new KeyValuePair<string, string>("locationId", locationId.ToString()),
                new KeyValuePair<string, string>("startDay", startDate.ToString(GalbeRio.Common.Constants.DEFAULT_DATE_MONTH_YEAR_REQUEST_FORMAT))
            };

            var response = await CustomSendAsync(GalbeRio.Client.BaseHttpClient.EndpointName.FirstEndpoints.GetTimeClockEntries, parameters);

            // Any non-200 status becomes an empty list, so GetTimesheets sees no time-clock
            // entries rather than a fault.
            if ((int)response.StatusCode == (int)HttpStatusCode.OK)
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<List<TimesheetEntry>>(response.Content.ReadAsStringAsync().Result);
            }

            return new List<TimesheetEntry>();
        }

        public async Task<bool> ProcessTimeSheetsPayAndServices(int timeSheetEntryId)
        {
            // The company, user and employee ids all come from the current user's settings. UserId
            // and EmployeeId get the same value, and the single entry id is wrapped in a
            // one-element array.
            Models.ProcessTimeSheetsPayAndServicesRequest requestModel = new Models.ProcessTimeSheetsPayAndServicesRequest
            {
                CompanyId = GalbeRio.Helpers.UserDefaultsManager.CurrentUserCompanyId,
                UserId = GalbeRio.Helpers.UserDefaultsManager.CurrentUserEmployeeId,
                TimeSheetEntryIds = new int[] { timeSheetEntryId },
                EmployeeId = GalbeRio.Helpers.UserDefaultsManager.CurrentUserEmployeeId
            };

            // This is the only call in the class that uses a SecondEndpoints entry; every other
            // method here uses FirstEndpoints.
            var result = await CustomSendAsync(GalbeRio.Client.BaseHttpClient.EndpointName.SecondEndpoints.ProcessPayService, null, requestModel);

            return result.IsSuccessStatusCode;
        }
    }
}
