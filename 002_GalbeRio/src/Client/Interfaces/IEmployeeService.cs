/*
 * Declares employee-facing asynchronous operations: roster and team schedules, account and profile
 * data, offered shifts and shift confirmation, human-resource and bank details, password reset,
 * welfare checks, clock-in state and onboarding status. Schedule queries take DateTime bounds or a
 * selected date. The team and guard roster queries also take a page number and return
 * Pagination<T>. Changing a profile photo spans two calls: the UploadProfilePhotoDTO returned by
 * UploadUserProfilePhoto is the type that UpdateUserProfilePhoto takes to produce the updated
 * EmployeeModel.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using GalbeRio.Common.Models;
using System.Collections.Generic;
using GalbeRio.Common;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Common.Models.InitialRequest;
using GalbeRio.Common.Models.OfferedShift;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Common.Models.EmployeeOnboard;

namespace GalbeRio.Client.Interfaces
{
    public interface IEmployeeService
    {
        Task<List<ScheduleShift>> GetEmployeeRosterSchedules(int employeeId, DateTime selectedStartDate, DateTime selectedEndDate);

        /// <summary>
        /// Returns the same EmployeeModel type as GetEmployeeAccountInfoByEmployeeId, but is keyed
        /// by a person id instead of an employee id.
        /// </summary>
        Task<EmployeeModel> GetEmployeeAccountInfo(int personId);
        Task<EmployeeModel> GetEmployeeAccountInfoByEmployeeId(int employeeId);
        Task<Pagination<EmployeeShiftModel>> GetEmployeeTeamSchedule(DateTime selectedDate, int currentPage);

        Task<UploadProfilePhotoDTO> UploadUserProfilePhoto(System.IO.Stream photoStream, string fileName);
        Task<EmployeeModel> UpdateUserProfilePhoto(UploadProfilePhotoDTO uploadProfilePhotoDTO);

        Task<EmployeeModel> UpdateUserDetails(EmployeeModel model);
        /// <summary>
        /// Takes sequences of published shift ids and customer ids, a single bool value, the user's
        /// local DateTime and row-version pairs for the published shifts, and returns a
        /// ConfirmedShiftDocumentRequest.
        /// </summary>
        Task<ConfirmedShiftDocumentRequest> UpdateShiftConfirmation(IEnumerable<int> publishedShiftIds, IEnumerable<int> customerIds, bool value, DateTime userDateTime, IEnumerable<PublishedShiftIDWithRowVersion> publishedShiftIDWithRowVersions);
        Task<OfferedShiftList> GetEmployeeOfferedShifts(DateTime startDate, DateTime endDate);
        /// <summary>
        /// Takes the same start and end dates as GetEmployeeOfferedShifts but returns only an int
        /// count.
        /// </summary>
        Task<int> GetEmployeeUnseedOfferedShiftsCount(DateTime startDate, DateTime endDate);
        Task<List<ScheduleShiftStaffOffer>> ResponseGroupShiftOffer(List<int> StaffOfferIds, bool responseValue, List<ShiftOfferDetail> shiftOfferDetails, DateTime  publishedWeek);
        Task<List<BroadCastEmployeeModel>> GetBroadCastMessageEmployeeList();
        Task<HumanResourceRequestViewModel> GetEmployeeHumanResourceDetailViewModel(int employeeId);
        Task<EmployeeModel> SaveHumanResourceDetail(int personId, int employeeId, string contactName, string contactNumber, Address address, string notes);
        /// <summary>
        /// Takes the files to add as MultipartRequestFile items and the existing attachments to
        /// remove, together with the bank and tax data for one employee id.
        /// </summary>
        Task<EmployeeModel> SaveBankDetailWithAttachment(List<MultipartRequestFile> addedFiles, int employeeId,BankTaxInformation bankTaxInformation,
            List<Common.Models.Attachment> attachmentsToBeRemove);

        Task<ScheduleShift> GetScheduledShiftDetails(int scheduleShiftId);

        Task<PasswordUpdate> SendPasswordReset(PasswordUpdate passwordUpdate);

        Task<Pagination<EmployeeShiftModel>> GetCustomerPortalAccountGuardRoster(DateTime selectedDate, int currentPage);

        Task WelfareCheckInitialResponse(Common.Models.WelfareCheck.WelfareCheckResponse welfareCheckResponse);
        Task<Common.Models.WelfareCheck.WelfareCheckNotification> GetWelfareCheckDetails(int employeeId, int companyId);

        Task<EmployeeRequest> GetInitialEmployeeRequest(int employeeId, DateTime userDeviceTime, int companyId);

        Task<EmployeeClockIn> IsEmployeeClockedIn();

        Task<List<EmployeeModel>> Employees(int companyId, int? referenceId, string referenceName, string searchText);

        Task<OnboardProcessCheck> CheckOnboardingStatus(int companyId, int employeeId);
        Task<ShiftRatesForHireAcceptOfferedShift> GetOfferedShiftsPay(int shiftId, int employeeId, DateTime weekStart, DateTime weekEnd);

    }


}
