/*
 * Wraps the employee-facing HTTP calls of the client. Each public method turns its arguments, plus
 * the current user's company and employee ids read from UserDefaultsManager, into query key/value
 * pairs, a JSON body or multipart form content, and passes them with a named endpoint to the
 * inherited CustomSendAsync. The generic CustomSendAsync<T> overloads hand back the deserialized
 * result directly. The untyped overload returns the raw HttpResponseMessage, which some methods
 * check for status and then deserialize themselves with Newtonsoft.Json. Dates sent as query
 * values share one request format constant, and the class keeps no fields of its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using ModernHttpClient;
using Newtonsoft.Json;
using GalbeRio.Client.Adapters;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Helpers;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.Helpers;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.EmployeeOnboard;
using GalbeRio.Common.Models.InitialRequest;
using GalbeRio.Common.Models.OfferedShift;
using GalbeRio.Common.Models.WelfareCheck;
using GalbeRio.Helpers;
using Endpoints = GalbeRio.Client.BaseHttpClient.Endpoints;

namespace GalbeRio.Client.Services
{
    /// <summary>
    /// Stateless service. Anything user-specific is read from UserDefaultsManager at call time, so
    /// results depend on whichever user those values describe when the call is made.
    /// </summary>
    public class EmployeeService : BaseService, IEmployeeService
    {
        public async Task<EmployeeModel> GetEmployeeAccountInfo(int personId)
        {
            KeyValuePair<string, string> PersonId = new KeyValuePair<string, string>("personId", personId.ToString());
            // The query key is sent exactly as written here ("personId"). Other methods in this
            // class use differently cased keys for similar values, so keep each key as it is.
            return await CustomSendAsync<EmployeeModel>(EndpointName.FirstEndpoints.GetEmployeeAccountInfo, new[] { PersonId });
        }

        public async Task<EmployeeModel> GetEmployeeAccountInfoByEmployeeId(int employeeId)
        {
            KeyValuePair<string, string> employeeIdDetail = new KeyValuePair<string, string>(
                "employeeId",
                employeeId.ToString());
            // Same response type as GetEmployeeAccountInfo, but the record is looked up by
            // employee id through a separate endpoint instead of by person id.
            return await CustomSendAsync<EmployeeModel>(EndpointName.FirstEndpoints.GetEmployeeAccountInfoByEmployeeId, new[] { employeeIdDetail });
        }

        public async Task<List<ScheduleShift>> GetEmployeeRosterSchedules(int employeeId, DateTime selectedStartDate, DateTime selectedEndDate)
        {
            KeyValuePair<string, string> startDate = new KeyValuePair<string, string>(
                "StartDate",
                selectedStartDate.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT));
            KeyValuePair<string, string> employeeIdDetail1 = new KeyValuePair<string, string>(
                "EmployeeId",
                employeeId.ToString());

            // The company always comes from the signed-in user rather than from a parameter. Only
            // the employee and the date range are chosen by the caller.
            KeyValuePair<string, string> companyIdDetail = new KeyValuePair<string, string>(
                "CompanyId",
                UserDefaultsManager.CurrentUserCompanyId.ToString());

            KeyValuePair<string, string> endDate = new KeyValuePair<string, string>(
                "EndDate",
                selectedEndDate.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT));
            // The parameters go out in the order start, employee, company, end. Both dates are
            // formatted with the shared request format, so their precision is whatever that
            // constant keeps.
            return await CustomSendAsync<List<ScheduleShift>>(EndpointName.FirstEndpoints.GetEmployeeRosterSchedules, new[] { startDate, employeeIdDetail1, companyIdDetail, endDate });
        }

        public async Task<BaseHttpClient.APIVersion1.Pagination<EmployeeShiftModel>> GetEmployeeTeamSchedule(DateTime selectedDate, int currentPage)
        {
            KeyValuePair<string, string> dateObj = new KeyValuePair<string, string>(
                "SelectedDate",
                selectedDate.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT));
            KeyValuePair<string, string> company = new KeyValuePair<string, string>(
                "CompanyId",
                UserDefaultsManager.CurrentUserCompanyId.ToString());
            KeyValuePair<string, string> currentPageNumber = new KeyValuePair<string, string>(
                "CurrentPage",
                currentPage.ToString());
            // The page size is fixed at 25 and cannot be changed by callers; only the page number
            // varies between calls.
            KeyValuePair<string, string> pageSize = new KeyValuePair<string, string>(
                "PageSize",
                25.ToString());
            KeyValuePair<string, string>[] parameters = new[] { dateObj, company, currentPageNumber, pageSize };
            return await CustomSendAsync<BaseHttpClient.APIVersion1.Pagination<EmployeeShiftModel>>(EndpointName.FirstEndpoints.GetEmployeeTeamSchedule, parameters);
        }

        public async Task<BaseHttpClient.APIVersion1.Pagination<EmployeeShiftModel>> GetCustomerPortalAccountGuardRoster(DateTime selectedDate, int currentPage)
        {
            KeyValuePair<string, string> dateObj = new KeyValuePair<string, string>(
                "SelectedDate",
                selectedDate.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT));
            // Unlike GetEmployeeTeamSchedule, this filter uses the current user's employee id
            // instead of the company id. The page size and date handling are otherwise identical.
            KeyValuePair<string, string> employeeId = new KeyValuePair<string, string>(
                "EmployeeId",
                UserDefaultsManager.CurrentUserEmployeeId.ToString());
            KeyValuePair<string, string> currentPageNumber = new KeyValuePair<string, string>(
                "CurrentPage",
                currentPage.ToString());
            KeyValuePair<string, string> pageSize = new KeyValuePair<string, string>(
                "PageSize",
                25.ToString());
            KeyValuePair<string, string>[] parameters = new[] { dateObj, employeeId, currentPageNumber, pageSize };
            return await CustomSendAsync<BaseHttpClient.APIVersion1.Pagination<EmployeeShiftModel>>(EndpointName.FirstEndpoints.GetCustomerPortalAccountGuardRoster, parameters);
        }

        public async Task<EmployeeModel> UpdateUserDetails(EmployeeModel model)
        {
            // The model is mapped to ZenUserInfo together with the stored user email, passing null
            // as the third argument. The server therefore receives the mapped object, not the
            // EmployeeModel itself.
            ZenUserInfo userInfo = EmployeeAdapter.MapToUserInfo(model, UserDefaultsManager.CurrentUserEmail, null);
            return await CustomSendAsync<EmployeeModel>(EndpointName.FirstEndpoints.UpdateUserDetails, bodyRequest: userInfo);
        }

        public async Task<EmployeeModel> UpdateUserProfilePhoto(UploadProfilePhotoDTO uploadProfilePhotoDTO)
        {
            // Takes the same UploadProfilePhotoDTO type that UploadUserProfilePhoto returns, so
            // the two calls can be chained: upload the image first, then update the profile with
            // the result.
            return await CustomSendAsync<EmployeeModel>(EndpointName.FirstEndpoints.UpdateUserProfilePhoto, bodyRequest: uploadProfilePhotoDTO);
        }

        public async Task<UploadProfilePhotoDTO> UploadUserProfilePhoto(Stream photoStream, string fileName)
        {
            MultipartFormDataContent requestContent = new MultipartFormDataContent();
            // Only MediaType is replaced. The boundary parameter that MultipartFormDataContent
            // generated stays on the header, which the multipart body needs in order to be parsed.
            requestContent.Headers.ContentType.MediaType = "multipart/form-data";
            StreamContent imageContent = new StreamContent(photoStream);
            // Every photo is labelled image/jpeg whatever the file name or the actual stream
            // contents.
            imageContent.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
            // "ProfilePhoto" is the form field name of the image part, and fileName is sent as
            // that part's file name.
            requestContent.Add(imageContent, "ProfilePhoto", fileName);
            return await CustomSendAsync<UploadProfilePhotoDTO>(EndpointName.FirstEndpoints.UploadUserProfilePhoto, requestContent);
        }

        public async Task<ConfirmedShiftDocumentRequest> UpdateShiftConfirmation(IEnumerable<int> publishedShiftIds, IEnumerable<int> customerIds,
            bool value, DateTime userDateTime, IEnumerable<PublishedShiftIDWithRowVersion> publishedShiftIDWithRowVersions)
        {
            // The shift employee is always the signed-in user. Requestor.Mobile marks the request
            // as coming from the mobile client, and the row-version list travels alongside the
            // plain shift ids.
            var request = new UpdateShiftConfirmationRequestModel
            {
                PublishedShiftIds = publishedShiftIds,
                Value = value,
                CustomerIDs = customerIds,
                ShiftEmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                UserDateTime = userDateTime,
                Requestor = Requestor.Mobile,
                PublishedShiftIDWithRowVersions = publishedShiftIDWithRowVersions
            };
            return await CustomSendAsync<ConfirmedShiftDocumentRequest>(EndpointName.FirstEndpoints.UpdateShiftConfirmation, bodyRequest: request);
        }

        public async Task<List<ScheduleShiftStaffOffer>> ResponseGroupShiftOffer(List<int> StaffOfferIds, bool responseValue, List<ShiftOfferDetail> shiftOfferDetails, DateTime publishedWeek)
        {
            // Declared outside the try block so the JsonSerializationException handler can still
            // read the response body.
            HttpResponseMessage responMsg = null;
            try
            {
                var request = new ResponseShiftOfferRequest()
                {
                    CompanyId = UserDefaultsManager.CurrentUserCompanyId,
                    EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                    Value = responseValue,
                    ScheduleShiftStaffOfferIds = StaffOfferIds,
                    PublishedWeek = publishedWeek
                };
                // Uses the raw-response overload so the status and body can be inspected here
                // before anything is deserialized.
                responMsg = await CustomSendAsync(EndpointName.SecondEndpoints.ResponseShiftOffer, bodyRequest: request);
                if(!responMsg.IsSuccessStatusCode)
                {
                    // This exception is caught by the final catch below and rethrown as a new
                    // Exception carrying the same reason phrase.
                    throw new Exception(responMsg.ReasonPhrase);
                }
                var acceptShiftRequest = new AcceptShiftNotificationRequest()
                {
                    Value = responseValue,
                    StaffOfferIDs = StaffOfferIds,
                    ShiftOfferDetailsDtoList = shiftOfferDetails
                };
                // Not awaited. The method goes straight on to read the shift-offer response while
                // this notification request is still running, and the returned list does not
                // depend on the notification's outcome.
                CustomSendAsync(EndpointName.FirstEndpoints.AcceptGroupShiftOfferNotification, bodyRequest: acceptShiftRequest);
                var result = await responMsg.Content.ReadAsStringAsync();
                // The body is wrapped in a ResponseData envelope, and only its Data list is
                // returned to the caller.
                return JsonConvert.DeserializeObject<ResponseData<List<ScheduleShiftStaffOffer>>>(result).Data;
            }
            catch (JsonSerializationException)
            {
                // When the envelope does not fit, the same body is read again as an
                // ApiValidationError. It is then turned into an APIVersion1 ApiValidationException
                // carrying the error code, code list and message.
                var apiResponseString = responMsg.Content.ReadAsStringAsync().Result;
                var apiException = JsonConvert.DeserializeObject<ApiValidationError>(apiResponseString);
                throw new GalbeRio.Client.BaseHttpClient.APIVersion1.ApiValidationException(apiException.ErrorCode.Value, apiException.ErrorCodes, apiException.ErrorMessage);
            }
            catch (GalbeRio.Client.BaseHttpClient.APIVersion2.ApiValidationException ex)
            {
                // Placed before the general catch so APIVersion2 validation exceptions pass
                // through with their type intact instead of being flattened into a plain
                // Exception.
                throw ex;
            }
            catch (Exception ex)
            {
                // Any other failure, including the non-success case above, reaches the caller as a
                // plain Exception that keeps only the original message.
                throw new Exception(ex.Message);
            }
        }

        public async Task<int> GetEmployeeUnseedOfferedShiftsCount(DateTime startDate, DateTime endDate)
        {
            // Only StartTime is set on the request body.
            var request = new PeriodRequestModel()
            {
                StartTime = startDate,
            };
            var result = await CustomSendAsync(EndpointName.FirstEndpoints.GetEmployeeUnseenOfferedShiftsCount, bodyRequest: request);
            var stringResult = result.Content.ReadAsStringAsync().Result;
            // The body is parsed as a bare integer, with no ResponseData envelope around it.
            return JsonConvert.DeserializeObject<int>(stringResult);
        }

        public async Task<OfferedShiftList> GetEmployeeOfferedShifts(DateTime startDate, DateTime endDate)
        {
            var request = new PeriodRequestModel()
            {
                StartTime = startDate,
            };
            // Sends the same PeriodRequestModel shape as the count call, but to a different
            // endpoint and with typed deserialization.
            return await CustomSendAsync<OfferedShiftList>(EndpointName.FirstEndpoints.GetEmployeeOfferedShifts, bodyRequest: request);
        }

        public async Task<List<BroadCastEmployeeModel>> GetBroadCastMessageEmployeeList()
        {
            // After deserialization, entries with a CustomerID value are dropped. Only employees
            // whose CustomerID is null are returned.
            return (await CustomSendAsync<List<BroadCastEmployeeModel>>(EndpointName.FirstEndpoints.GetBroadCastMessageEmployeeList)).Where(e => !e.CustomerID.HasValue).ToList();
        }
        public async Task<HumanResourceRequestViewModel> GetEmployeeHumanResourceDetailViewModel(int employeeId)
        {
            KeyValuePair<string, string> employeeIdDetail = new KeyValuePair<string, string>(
                "EmployeeId",
                employeeId.ToString());
            var result =  await CustomSendAsync(EndpointName.FirstEndpoints.GetEmployeeHumanResourceDetailViewModel, new[] { employeeIdDetail });
            // Only an exact 200 OK counts as success. Any other status, including other 2xx codes,
            // becomes a generic ApiValidationException with the message "Internal Server Error"
            // and an empty code list.
            if(result.StatusCode != System.Net.HttpStatusCode.OK)
            {
                throw new GalbeRio.Client.BaseHttpClient.APIVersion1.ApiValidationException(Common.Models.CommonRequest.ErrorCode.GenericException, new List<Common.Models.CommonRequest.ErrorCode>(), "Internal Server Error");
            }
            string stringResult = result.Content.ReadAsStringAsync().Result;
            return JsonConvert.DeserializeObject<HumanResourceRequestViewModel>(stringResult);
        }

        public async Task<EmployeeModel> SaveHumanResourceDetail(int personId, int employeeId, string contactName, string contactNumber,
            Address address, string notes)
        {
            // The constructor takes employeeId before personId, the reverse of this method's
            // parameter order, so keep the arguments in this sequence.
            HumanResourceDetailSaveRequestModel model = new HumanResourceDetailSaveRequestModel(employeeId, personId, contactName,
                contactNumber, address, notes);
            return await CustomSendAsync<EmployeeModel>(EndpointName.FirstEndpoints.SaveHumanResourceDetail, bodyRequest: model);
        }

        public async Task<EmployeeModel> SaveBankDetailWithAttachment(List<MultipartRequestFile> addedFiles, int employeeId, BankTaxInformation bankTaxInformation,
            List<Attachment> attachmentsToBeRemove)
        {
            var requestContent = new MultipartFormDataContent();
            requestContent.Headers.ContentType.MediaType = "multipart/form-data";

            // Each added file becomes its own part under the repeated field name "AddedFiles" with
            // its own content type. With an empty list, only the JSON part below is sent.
            foreach (var file in addedFiles)
            {
                StreamContent document = new StreamContent(file.Stream);
                document.Headers.ContentType = new MediaTypeHeaderValue(file.HeaderTypeValue);
                requestContent.Add(document, "AddedFiles", file.FileName);
            }
            BankInformationSaveRequestModel model = new BankInformationSaveRequestModel(employeeId, bankTaxInformation, attachmentsToBeRemove);
            // The bank details and the list of attachments to remove are serialized as one UTF-8
            // JSON part. That part is named "saveRequestModel" and carries no file name.
            var jsonContent = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            requestContent.Add(jsonContent, "saveRequestModel");
            return await CustomSendAsync<EmployeeModel>(EndpointName.FirstEndpoints.SaveBankDetailWithAttachment, requestContent);
        }

        public async Task<ScheduleShift> GetScheduledShiftDetails(int scheduleShiftId)
        {
            KeyValuePair<string, string> scheduleShiftIdDetail = new KeyValuePair<string, string>(
                "scheduleShiftId",
                scheduleShiftId.ToString());
            // isStaffOnly is always sent as the literal "true"; callers cannot change it.
            KeyValuePair<string, string> isStaffOnlyDetail = new KeyValuePair<string, string>(
                "isStaffOnly",
                "true");
            return await CustomSendAsync<ScheduleShift>(EndpointName.FirstEndpoints.GetScheduledShiftDetails, new[] { scheduleShiftIdDetail, isStaffOnlyDetail });
        }

        public async Task<PasswordUpdate> SendPasswordReset(PasswordUpdate passwordUpdate)
        {
            return await CustomSendAsync<PasswordUpdate>(EndpointName.FirstEndpoints.SendPasswordReset, bodyRequest: passwordUpdate);
        }

        public async Task WelfareCheckInitialResponse(WelfareCheckResponse welfareCheckResponse)
        {
            // The response is awaited but never inspected, so a non-success status does not raise
            // an error here.
            await CustomSendAsync(EndpointName.FirstEndpoints.WelfareCheckInitialResponse, bodyRequest: welfareCheckResponse);
        }

        public async Task<WelfareCheckNotification> GetWelfareCheckDetails(int employeeId, int companyId)
        {
            KeyValuePair<string, string> employeeIdParam = new KeyValuePair<string, string>(
                "employeeId",
                employeeId.ToString());
            KeyValuePair<string, string> companyIdParam = new KeyValuePair<string, string>(
                "companyId",
                companyId.ToString());

            HttpResponseMessage responseMessage = await CustomSendAsync(EndpointName.FirstEndpoints.GetWelfareCheckDetails, new[] { employeeIdParam, companyIdParam });
            // A non-success status yields null instead of an exception, so callers must check for
            // null.
            return responseMessage.IsSuccessStatusCode ? JsonConvert.DeserializeObject<WelfareCheckNotification>(responseMessage.Content.ReadAsStringAsync().Result) : null;
        }

        public async Task<EmployeeRequest> GetInitialEmployeeRequest(int employeeId, DateTime userDeviceTime, int companyId)
        {

            KeyValuePair<string, string> employeeIdParam = new KeyValuePair<string, string>(
                "employeeId",
                employeeId.ToString());

            // The device time goes out as a query string in the shared request format. That lets
            // the server see the user's local clock reading as it was formatted on the device.
            KeyValuePair<string, string> userDeviceTimeParam = new KeyValuePair<string, string>(
                "userDeviceTime",
                userDeviceTime.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT));

            KeyValuePair<string, string> companyIdParam = new KeyValuePair<string, string>(
                "companyId",
                companyId.ToString());

            HttpResponseMessage responseMessage = await CustomSendAsync(EndpointName.FirstEndpoints.GetInitialEmployeeRequest, new[] { employeeIdParam, userDeviceTimeParam, companyIdParam });
            // Like GetWelfareCheckDetails, this returns null when the status is not a success
            // code.
            return responseMessage.IsSuccessStatusCode ? JsonConvert.DeserializeObject<EmployeeRequest>(responseMessage.Content.ReadAsStringAsync().Result) : null;
        }

        public async Task<EmployeeClockIn> IsEmployeeClockedIn()
        {
            KeyValuePair<string, string> employeeIdParam = new KeyValuePair<string, string>(
                "employeeId",
                UserDefaultsManager.CurrentUserEmployeeId.ToString());

            // The response is wrapped in a GeneralResult, and only its Result is used.
            GeneralResult<EmployeeClockIn> generalResult = await CustomSendAsync<GeneralResult<EmployeeClockIn>>(EndpointName.FirstEndpoints.IsEmployeeClockedIn, new[] { employeeIdParam });
            // Stores the clock-in state in the TimeClockStatusManager singleton before returning
            // it, so later readers of that singleton see this latest answer.
            TimeClockStatusManager.GetInstance().EmployeeClockIn = generalResult.Result;
            return generalResult.Result;
        }

        public async Task<List<EmployeeModel>> Employees(int companyId, int? referenceId, string referenceName, string searchText)
        {
            var keys = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("companyId", companyId.ToString()),
                new KeyValuePair<string, string>("employeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()),
                new KeyValuePair<string, string>("Limit", Constants.PAGINATION_PAGE_SIZE.ToString()),
                new KeyValuePair<string, string>("ReferenceId", referenceId.ToString()),
                new KeyValuePair<string, string>("ReferenceName", referenceName),
                new KeyValuePair<string, string>("searchText", searchText)
            };
            // The endpoint is looked up directly here, rather than by name as elsewhere, because
            // its URL has to be formatted before sending.
            Endpoint endPoint = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.GetEmployees);
            // string.Format puts the company id into any {0} placeholder in the URL. The same
            // company id is also sent as a query value.
            endPoint.URL = string.Format(endPoint.URL, companyId.ToString());
            return await CustomSendAsync<List<EmployeeModel>>(endPoint, keys.ToArray());
        }

        public async Task<OnboardProcessCheck> CheckOnboardingStatus(int companyId, int employeeId)
        {
            var keys = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("CompanyId", companyId.ToString()),
                new KeyValuePair<string, string>("EmployeeId", (employeeId).ToString())
            };
            // Both ids come from the caller here, not from the stored user defaults.
            return await CustomSendAsync<OnboardProcessCheck>(EndpointName.SecondEndpoints.GetOnboardStatus, keys.ToArray());
        }

        public async Task<ShiftRatesForHireAcceptOfferedShift> GetOfferedShiftsPay(int shiftId, int employeeId, DateTime weekStart, DateTime weekEnd)
        {
            // The company comes from the signed-in user, while the shift, employee and week bounds
            // come from the caller. All of them are sent in the body to a SecondEndpoints route.
            GetOfferedShiftPayRateDetailsRequest request = new GetOfferedShiftPayRateDetailsRequest()
            {
                ShiftId = shiftId,
                EmployeeId = employeeId,
                CompanyId = UserDefaultsManager.CurrentUserCompanyId,
                WeekStart = weekStart,
                WeekEnd = weekEnd
            };

            return await CustomSendAsync<ShiftRatesForHireAcceptOfferedShift>(EndpointName.SecondEndpoints.GetOfferedShiftPayRateDetails, bodyRequest: request);
        }
    }
}
