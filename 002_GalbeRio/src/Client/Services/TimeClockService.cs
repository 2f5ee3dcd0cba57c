/*
 * Sends time clock, timesheet, break, log, QR checkpoint and PIN requests to named server
 * endpoints through the CustomSendAsync helper inherited from BaseService. Lookups pass query
 * key/value pairs, and writes post a request object as the body. The generic overload returns a
 * typed result directly. With the non-generic overload, each method checks the raw response itself
 * and then throws, returns null or returns false, so callers must handle each method's failure
 * mode. Many requests stamp the device's local time, and several take the employee and company ids
 * of the current user from UserDefaultsManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.Helpers;
using GalbeRio.Common.Interfaces;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.Question;
using GalbeRio.Common.Models.QRCode;
using GalbeRio.Common.Models.StaffTimeSheet;
using GalbeRio.Common.Models.TimeClock;
using GalbeRio.Helpers;

namespace GalbeRio.Client.Services
{
    /// <summary>
    /// Result type of GetEmployeeScheduleWithTimeClock, filled by CustomSendAsync from the server
    /// reply.
    /// </summary>
    public class MobileTimeClockContext
    {
        public List<EmployeeScheduleShift> EmployeeSchedules { get; set; }

        public List<Question> Questions { get; set; }
        public EmployeeScheduleShift ForceClockOutSchedule { get; set; }
    }

    public class ForceClockOutContext
    {
        public EmployeeScheduleShiftDetails EmployeeSchedule { get; set; }

        public TimesheetEntry TimeSheetEntry { get; set; }
    }

    /// <summary>
    /// Filled with JsonConvert in GetManagerTimeClockContext, so its property names are matched
    /// against that response's JSON body. Its ForceClockOutContext property has the same name as
    /// the class above but holds an EmployeeScheduleShift.
    /// </summary>
    public class ManagerTimeClockContext
    {
        public EmployeeScheduleShiftDetails EmployeeSchedule { get; set; }


        public List<PositionCustomIDConfiguration> PositionCustomIDConfigurations { get; set; }


        public TimesheetEntry TimeSheetEntry { get; set; }



        public List<TimeSheetNote> TimeSheetNotes { get; set; }


        public List<Question> ClockInQuestions { get; set; }
        public EmployeeScheduleShift ForceClockOutContext { get; set; }
    }

    public class TimeClockService : BaseService, ITimeClockService
    {
        /// <summary>
        /// startTime is the device's local time, DateTime.Now rather than UTC, written in the
        /// shared request format.
        /// </summary>
        public async Task<MobileTimeClockContext> GetEmployeeScheduleWithTimeClock(int employeeId, int companyId)
        {
            var keyValuePairs = new[]
            {
                new KeyValuePair<string, string>("employeeId", employeeId.ToString()),
                new KeyValuePair<string, string>("companyId", companyId.ToString()),
                 new KeyValuePair<string, string>("startTime", DateTime.Now.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
            };

            return await CustomSendAsync<MobileTimeClockContext>(EndpointName.FirstEndpoints.GetEmployeeScheduleWithTimeClock, keyValuePairs);

        }


        /// <summary>
        /// currentDateTime is the device's local clock, not server time.
        /// </summary>
        public async Task<EmployeeScheduleShift> GetForceClockOutContext(int employeeId)
        {
            var keyValuePairs = new[]
           {
                new KeyValuePair<string, string>("employeeId", employeeId.ToString()),

                 new KeyValuePair<string, string>("currentDateTime", DateTime.Now.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
            };

            return await CustomSendAsync<EmployeeScheduleShift>(EndpointName.FirstEndpoints.GetForceClockOutContext, keyValuePairs);

        }

        /// <summary>
        /// locationId is always sent as "0". This method and GetMobileTimeClockContext build the
        /// same four pairs and differ only in the endpoint they call.
        /// </summary>
        public async Task<TimeClockContextData> GetTimeClockContext(int companyId, int employeeId)
        {
            var keyValuePairs = new[]
            {
                new KeyValuePair<string, string>("locationId", "0"),
                new KeyValuePair<string, string>("employeeId", employeeId.ToString()),
                new KeyValuePair<string, string>("companyId", companyId.ToString()),
                new KeyValuePair<string, string>("startTime", DateTime.Now.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
            };

            return await CustomSendAsync<TimeClockContextData>(EndpointName.FirstEndpoints.GetTimeClockContext, keyValuePairs);

        }
        public async Task<TimeClockContextData> GetMobileTimeClockContext(int companyId, int employeeId)
        {
            var keyValuePairs = new[]
            {
                new KeyValuePair<string, string>("locationId", "0"),
                new KeyValuePair<string, string>("employeeId", employeeId.ToString()),
                new KeyValuePair<string, string>("companyId", companyId.ToString()),
                new KeyValuePair<string, string>("startTime", DateTime.Now.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
            };

            return await CustomSendAsync<TimeClockContextData>(EndpointName.FirstEndpoints.GetMobileTimeClockContext, keyValuePairs);

        }

        /// <summary>
        ///  Read full stream convert it to byteArray 
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static async Task<byte[]> ReadFully(Stream input)
        {
            // Uses a 16 KB buffer. For a 40,000-byte stream, the reads could return 16,384, 16,384
            // and 7,232 bytes. ReadAsync then returns 0 at the end of the stream and the loop
            // stops.
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    // ReadAsync may return fewer bytes than asked for, so only the count actually
                    // read is copied each time.
                    ms.Write(buffer, 0, read);
                }
                // ToArray copies exactly the bytes written, not the spare capacity of the memory
                // stream.
                return ms.ToArray();
            }
        }

        public async Task<TimesheetEntry> AddTimeClockEntry(AddClockEntryDto entry, byte[] signatureByteArray, byte[] photoCaptureByteArray)
        {
            // The signature and photo are set on the caller's own dto object, so the passed entry
            // still holds these arrays after the call.
            entry.SignatureByteArray = signatureByteArray;
            entry.PhotoByteArray = photoCaptureByteArray;

            HttpResponseMessage response = await CustomSendAsync(EndpointName.FirstEndpoints.AddTimeClockEntry, bodyRequest: entry);
            // Any 2xx status counts as success. On any other status, the reason phrase becomes the
            // exception message and the body is never read.
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<TimesheetEntry>(response.Content.ReadAsStringAsync().Result);
            }
            else
            {
                throw new Exception(response.ReasonPhrase);
            }
        }


        public async Task<TimesheetEntry> MobileTimeClockStartBreak(AddClockEntryDto entry)
        {
            // This is the same send-and-check pattern as AddTimeClockEntry, but the dto is posted
            // as given, with no arrays attached.
            HttpResponseMessage response = await CustomSendAsync(EndpointName.FirstEndpoints.MobileTimeClockStartBreak, bodyRequest: entry);
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<TimesheetEntry>(response.Content.ReadAsStringAsync().Result);
            }
            else
            {
                throw new Exception(response.ReasonPhrase);
            }

        }
        public async Task<TimesheetEntry> MobileTimeClockEndBreak(List<TimeClockEntryDto> entries)
        {
            var UpdateTimeClockEntrydto = new UpdateTimeClockEntrydto
            {
                Entries = entries
            };

            HttpResponseMessage response = await CustomSendAsync(EndpointName.FirstEndpoints.MobileTimeClockEndBreak, bodyRequest: UpdateTimeClockEntrydto);
            // Only an exact 200 OK is deserialized. Another 2xx status, such as 204, goes to the
            // throw branch, unlike in the start-break call.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return JsonConvert.DeserializeObject<TimesheetEntry>(response.Content.ReadAsStringAsync().Result);
            }
            else
            {
                throw new Exception(response.ReasonPhrase);
            }

        }
        /// <summary>
        /// Returns null for any status other than 200, so callers must check for null; no exception
        /// is thrown for a failed status.
        /// </summary>
        public async Task<TimeSheetNote> AddTimeSheetNote(int timeSheetEntryId, TimeSheetNoteSource timeSheetNoteSource, int InEnteredById, string note)
        {
            var addTimeSheetNoteRequestModel = new AddTimeSheetNoteRequestModel
            {
                TimeSheetEntryId = timeSheetEntryId,
                TimeSheetNoteSource = (int)timeSheetNoteSource,
                InEnteredById = InEnteredById,

                Note = note,

            };
            var response = await CustomSendAsync(EndpointName.FirstEndpoints.AddTimeSheetNote, bodyRequest: addTimeSheetNoteRequestModel);
            return response.StatusCode == HttpStatusCode.OK ? JsonConvert.DeserializeObject<TimeSheetNote>(await response.Content.ReadAsStringAsync()) : null;

        }

        public async Task<TimesheetEntry> UpdateTimeClockEntry(List<TimeClockEntryDto> entries, string notes, CustomerTimeClockNoteDTO customerTimeSheetNote, TimeSheetNoteSource timeSheetNoteSource, byte[] signatureByteArray, byte[] customerSignatureByteArray, byte[] photoByteArray)
        {

            // A note object is always built and sent with the given source, even when notes is
            // null.
            var timeSheetNote = new TimeSheetNote { Note = notes, Source = timeSheetNoteSource };

            var updateTimeClockEntrydto = new UpdateTimeClockEntrydto
            {

                Entries = entries,

                TimeSheetNote = timeSheetNote,
                CustomerTimeSheetNote = customerTimeSheetNote,
                SignatureByteArray = signatureByteArray,
                PhotoByteArray = photoByteArray,
                CustomerSignatureByteArray = customerSignatureByteArray
            };

            HttpResponseMessage response = await CustomSendAsync(EndpointName.FirstEndpoints.UpdateTimeClockEntry, bodyRequest: updateTimeClockEntrydto);


            // Only 200 OK yields a TimesheetEntry. Any other status throws with the response's
            // reason phrase.
            if (response.StatusCode == HttpStatusCode.OK)
            {

                return JsonConvert.DeserializeObject<TimesheetEntry>(response.Content.ReadAsStringAsync().Result);
            }
            else
            {
                throw new Exception(response.ReasonPhrase);
            }

        }

        public async Task<bool> SendPinsToEmployees(string employeeIds)
        {
            // employeeIds is sent as one unchanged string, so any separator format is left to the
            // caller and the server.
            var keyValuePairs = new[]
          {
                new KeyValuePair<string, string>("employeeIds", employeeIds),

            };
            var response = await CustomSendAsync(EndpointName.FirstEndpoints.SendPinsToEmployees, keyValuePairs);

            // Returns true only for 200 OK. A failed status returns false rather than throwing.
            return response.StatusCode == HttpStatusCode.OK;
        }



        public async Task<bool> GetUserHaveOpenTimeClockEntry(int employeeId)
        {
            var keyValuePairs = new[]
              {
                new KeyValuePair<string, string>("employeeId", employeeId.ToString()),
      


            };
            var response = await CustomSendAsync(EndpointName.FirstEndpoints.GetUserHaveOpenTimeClockEntry, keyValuePairs);
            // A non-200 status returns false without reading the body. A 200 body is parsed as a
            // JSON boolean.
            if (response.StatusCode != HttpStatusCode.OK)
                return false;
            return JsonConvert.DeserializeObject<bool>(response.Content.ReadAsStringAsync().Result);


        }


        public async Task<bool> AddMobileTimeClockLog(int? publishedShitId, int locationId, int positionId,
            Coordinates userCoordinates, Coordinates siteCoordinates, MobileTimeClockActionType mobileTimeClockActionType,
            MobileTimeClockLogType mobileTimeClockLogType, Dictionary<string, string> arguments)
        {

            // Rebuilt from its parts so sub-second precision is dropped: 14:05:09.837 becomes
            // 14:05:09.
            var deviceTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            // Any platform other than Android is labelled iOS, and the OS version string is
            // appended, for example "Android - 13".
            string deviceType = (Device.RuntimePlatform == "Android" ? "Android" : "iOS") + " - " + DeviceInfo.VersionString;


            var mobileTimeClockLog = new MobileTimeClockLog
            {
                EmployeeID = UserDefaultsManager.CurrentUserEmployeeId,
                CompanyID = UserDefaultsManager.CurrentUserCompanyId,
                PublishedShiftID = publishedShitId,
                LocationID = locationId,
                PositionID = positionId,
                TimeClockActionType = (int)mobileTimeClockActionType,
                TimeClockLogType = (int)mobileTimeClockLogType,
                AppVersion = $"v{AppInfo.Version}-({AppInfo.BuildString})",
                SiteCoordinates = JsonConvert.SerializeObject(siteCoordinates),
                UserCoordinates = JsonConvert.SerializeObject(userCoordinates),
                DeviceTime = deviceTime,
                Arguments = arguments != null ? JsonConvert.SerializeObject(arguments).Truncate(255) : null,
                DeviceOS = deviceType,
                DeviceName = $"{DeviceInfo.Name} - {DependencyService.Get<IDeviceController>().GetIdentifier()}",
                DeviceType = $"{DeviceInfo.Manufacturer} - {DeviceInfo.DeviceType}",


            };

            var response = await CustomSendAsync(EndpointName.FirstEndpoints.AddMobileTimeClockLog, bodyRequest: mobileTimeClockLog);
            // Returns true only for 200 OK; no exception is raised on failure.
            return response.StatusCode == HttpStatusCode.OK;
        }


        public async Task<bool> AddQRCheckpoint(string comments, int siteLocationId, int siteId, bool? isWithinRange,
            Coordinates userCoordinates, Coordinates siteCoordinates, CheckpointArguments arguments)
        {
            // Uses the same whole-second device time as AddMobileTimeClockLog.
            var deviceTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            var cp = new Checkpoint
            {
                ScannedBy = UserDefaultsManager.CurrentUserEmployeeId,
                SiteLocationID = siteLocationId,
                SiteID = siteId,
                Comments = comments,
                DeviceTime = deviceTime,
                IsWithinRange = isWithinRange,
                Arguments = arguments != null ? JsonConvert.SerializeObject(arguments) : null,
                UserCoordinates = JsonConvert.SerializeObject(userCoordinates),
                SiteCoordinates = siteCoordinates != null ? JsonConvert.SerializeObject(siteCoordinates) : null

            };
            // The checkpoint is wrapped together with the current user's company id; ScannedBy
            // above is also the current user.
            var model = new AddCheckpointRequestDto
            {
                QRCheckpoint = cp,
                CompanyId = UserDefaultsManager.CurrentUserCompanyId
            };

            var response = await CustomSendAsync(EndpointName.FirstEndpoints.AddQrCheckpoint, bodyRequest: model);
            return response.StatusCode == HttpStatusCode.OK;

        }
        public async Task<ManagerTimeClockContext> GetManagerTimeClockContext(int? publishedShiftId, int? timeSheetEntryId, int employeeId, int siteId)
        {

            // Both optional ids are added as keys even when null. The company comes from the
            // logged-in user, not from a parameter.
            var keyValuePairs = new[]
          {
                new KeyValuePair<string, string>("employeeId", employeeId.ToString()),
                new KeyValuePair<string, string>("companyId", UserDefaultsManager.CurrentUserCompanyId.ToString()),

                new KeyValuePair<string, string>("siteId", siteId.ToString()),

                new KeyValuePair<string, string>("publishedShiftId", publishedShiftId.ToString()),
                new KeyValuePair<string, string>("timeSheetEntryId", timeSheetEntryId.ToString()),

                new KeyValuePair<string, string>("currentDateTime", DateTime.Now.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),

            };

            var response = await CustomSendAsync(EndpointName.FirstEndpoints.GetManagerTimeClockContext, keyValuePairs);

            // On failure, the exception message is the response body text, not the reason phrase
            // that the other throwing methods use.
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception(response.Content.ReadAsStringAsync().Result);
            }
            return JsonConvert.DeserializeObject<ManagerTimeClockContext>(response.Content.ReadAsStringAsync().Result);

        }

        public async Task<WeeklyAprrovedTimeSheet> GetApprovedTimeSheet(DateTime startWeek, DateTime endWeek, int employeeId, int companyId)
        {
            // Both week bounds use the shared request format, so their time of day is sent as well
            // as the date.
            var keyValuePairs = new[]
           {
                new KeyValuePair<string, string>("employeeId", employeeId.ToString()),
                 new KeyValuePair<string, string>("companyId", companyId.ToString()),
                new KeyValuePair<string, string>("startWeek", startWeek.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                       new KeyValuePair<string, string>("endWeek", endWeek.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),

           };

            var response = await CustomSendAsync(EndpointName.FirstEndpoints.GetApprovedTimeSheet, keyValuePairs);

            // Returns null for any status other than 200 instead of throwing.
            return response.StatusCode == HttpStatusCode.OK ? JsonConvert.DeserializeObject<WeeklyAprrovedTimeSheet>(response.Content.ReadAsStringAsync().Result) : null;

        }


        public async Task<SiteLocation> ValidateQR(string text, int companyId)
        {
            // The scanned QR text is passed on unchanged as encodedQRRecord, and the server's
            // matching SiteLocation comes back through the generic overload.
            var keyValuePairs = new[]
         {
                new KeyValuePair<string, string>("encodedQRRecord", text),
                new KeyValuePair<string, string>("companyId", companyId.ToString())

            };
            return await CustomSendAsync<SiteLocation>(EndpointName.FirstEndpoints.ValidateQr, keyValuePairs);
        }
    }

}
