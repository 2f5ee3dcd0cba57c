/*
 * Keeps one process-wide registry that maps each endpoint id to a relative URL template and the
 * request method recorded for it. The constructor lists every entry and hands each one to
 * AddEndpoint. AddEndpoint sends it to Endpoint1 or Endpoint2 depending on whether its id passes
 * IsIn(EndpointName.SecondEndpointId), and keys it by the id's Key() string. GetEndPoint repeats
 * that same test to choose a table, reads the entry by key and returns a new Endpoint carrying the
 * stored URL, id and method. Instance() builds the registry on its first call, and GetEndPoint
 * calls Instance() itself, so lookups need no setup beforehand.
 */
using System.Collections.Generic;

namespace GalbeRio.Client.BaseHttpClient
{
    /// <summary>
    /// Both tables are instance fields, so each constructed object gets its own pair, while the
    /// static members work only through the single object held in _instance. Because the
    /// constructor is public, new Endpoints() also yields a separate, fully filled registry that
    /// GetEndPoint never reads.
    /// </summary>
    public class Endpoints
    {
        /// <summary>
        /// Holds the shared registry once Instance() has built it. Nothing in this class sets it
        /// back to null, so after a successful build every later lookup goes through the same two
        /// tables.
        /// </summary>
        private static Endpoints _instance;

        /// <summary>
        /// Builds the registry lazily and returns it. If the constructor throws, for example when
        /// two entries produce the same key in one table, the assignment never runs and _instance
        /// stays null. The next call then attempts the whole build again instead of returning a
        /// half-filled object.
        /// </summary>
        public static Endpoints Instance()
        {
            // The right side of ?? runs only while _instance is null. The parenthesised assignment
            // stores the new object and also yields it as the expression's value, so one statement
            // serves both the first call and every later one.
            return _instance ?? (_instance = new Endpoints());
        }

        /// <summary>
        /// Entries whose id is not a SecondEndpointId, keyed by endpointId.Key(). AddEndpoint and
        /// GetEndPoint must use the same IsIn test, or a lookup will search the wrong table.
        /// </summary>
        public readonly Dictionary<string, Endpoint> Endpoint1 = new Dictionary<string, Endpoint>();
        /// <summary>
        /// Table for ids that pass IsIn(EndpointName.SecondEndpointId), keyed by Key() just like
        /// Endpoint1. Keeping two dictionaries means an id sent here and an id sent to Endpoint1
        /// may share a Key() string without clashing. The readonly modifier only stops the field
        /// being reassigned; entries can still be added or removed through this public field.
        /// </summary>
        public readonly Dictionary<string, Endpoint> Endpoint2 = new Dictionary<string, Endpoint>();

        /// <summary>
        /// Registers every endpoint in a single pass. Entries are keyed by id rather than by URL,
        /// so several ids may share one path, and the order of the calls has no effect on later
        /// lookups. A duplicate key in the same table makes Dictionary.Add throw ArgumentException,
        /// which ends construction at that entry. The later of the two clashing registrations is
        /// the one that fails.
        /// </summary>
        public Endpoints()
        {
            // This is the only registration that uses PostWithStringContent; the other entries use
            // Get, DynamicGet, Post, DynamicPost, Put, Delete, GetStream or PostStream. Like every
            // path in this list, it begins with a slash and carries no scheme or host.
            AddEndpoint(new Endpoint("/token", EndpointName.FirstEndpoints.GetAccessTokenDetails, EndpointMethod.PostWithStringContent));
            AddEndpoint(new Endpoint("/mvc/v2/account/useraccount", EndpointName.FirstEndpoints.GetUserAccounts, EndpointMethod.DynamicGet));
            // A SecondEndpoints id placed among FirstEndpoints ids. Its position in the list does
            // not decide its table; only the IsIn test inside AddEndpoint does, so the two groups
            // may be interleaved freely.
            AddEndpoint(new Endpoint("/token/requesttoken", EndpointName.SecondEndpoints.RequestToken, EndpointMethod.DynamicPost));
            AddEndpoint(new Endpoint("/api/v2/guardhouse/refreshtoken", EndpointName.FirstEndpoints.RefreshToken, EndpointMethod.DynamicPost));
            AddEndpoint(new Endpoint("/account/generatessoauthurl", EndpointName.FirstEndpoints.GetSingleSignOnUrl, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/mvc/account/getbypasstoken", EndpointName.FirstEndpoints.GetSwitchCompanyAccessToken, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/mvc/account/getssotenant", EndpointName.FirstEndpoints.GetSSOTenantByCompanyId, EndpointMethod.DynamicGet));

            // The query string holds a positional placeholder {0}. The registry keeps the template
            // unfilled, and nothing in this class substitutes a value for it, so GetEndPoint hands
            // back the string with {0} still in place.
            AddEndpoint(new Endpoint("/api/mobile/getmobileappversion?platform={0}", EndpointName.FirstEndpoints.GetLatestApplicationVersion, EndpointMethod.Get));

            // Reading and saving availability both register as Post under different paths and ids.
            // The stored method comes from each entry as written and is not derived from the id
            // name or the path.
            AddEndpoint(new Endpoint("/api/v1/schedule/mobile/availability", EndpointName.FirstEndpoints.GetAvailability, EndpointMethod.Post));
            AddEndpoint(new Endpoint("/api/v1/schedule/mobile/saveAvailability", EndpointName.FirstEndpoints.UpdateAvailability, EndpointMethod.Post));

            AddEndpoint(new Endpoint("/api/v1/broadcast/mobile/getInboxOutboxMessage", EndpointName.FirstEndpoints.GetEmployeeBroadcastInboxOutboxMessages, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/broadcast/broadcastMessage", EndpointName.FirstEndpoints.SendBroadcastMessage, EndpointMethod.Post));
            // The seen, confirm and delete actions on broadcast messages each register as Put,
            // while sending registers as Post. The method is recorded per entry, so changing one
            // leaves the others untouched.
            AddEndpoint(new Endpoint("/api/v1/broadcast/seenMessage", EndpointName.FirstEndpoints.RequestSeenMessage, EndpointMethod.Put));
            AddEndpoint(new Endpoint("/api/v1/broadcast/confirmMessage", EndpointName.FirstEndpoints.RequestConfirmMessage, EndpointMethod.Put));
            AddEndpoint(new Endpoint("/api/v1/broadcast/staffDetailsList", EndpointName.FirstEndpoints.GetMessageStaffDetails, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/broadcast/deletemessage", EndpointName.FirstEndpoints.DeleteMessage, EndpointMethod.Put));

            // /api/v1/company/employees and the /all path further down are different strings under
            // different ids. Each resolves on its own even though one path extends the other.
            AddEndpoint(new Endpoint("/api/v1/company/employees", EndpointName.FirstEndpoints.GetActiveEmployees, EndpointMethod.Get));

            // Needs two positional values, {0} then {1}. A FirstEndpoints member named
            // GetCompanyConfig is registered on the next line. The two are separate ids, and if
            // IsIn routes them to different tables, their Key() strings could even be equal
            // without Add throwing.
            AddEndpoint(new Endpoint("/company/{0}/company-configs/{1}", EndpointName.SecondEndpoints.GetCompanyConfig, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/schedule/mobile/config", EndpointName.FirstEndpoints.GetCompanyConfig, EndpointMethod.Get));
            AddEndpoint(new Endpoint("/api/v2/schedule/mobile/manager/configurations", EndpointName.FirstEndpoints.GetManagerScheduleCompanyConfig, EndpointMethod.DynamicGet));
            
            AddEndpoint(new Endpoint("/api/v1/schedule/employeeClaims", EndpointName.FirstEndpoints.GetEmployeeClaim, EndpointMethod.Post));
            AddEndpoint(new Endpoint("/api/v1/company/licensedetails", EndpointName.FirstEndpoints.GetCompanyLicenseDetails, EndpointMethod.Get));

            AddEndpoint(new Endpoint("/api/subcontractor/getsubcontractorlistv2", EndpointName.FirstEndpoints.GetCompanyActiveSubcontractors, EndpointMethod.Get));

            AddEndpoint(new Endpoint("/api/v1/company/location/employees", EndpointName.FirstEndpoints.GetEmployeesByLocationId, EndpointMethod.Get));
            // This is FirstEndpoints.GetEmployees. SecondEndpoints also has a GetEmployees,
            // registered further down with the /employee/lookup/{0}/ template, and only the id
            // value passed to GetEndPoint decides which of the two comes back.
            AddEndpoint(new Endpoint("/api/v1/company/employees/all", EndpointName.FirstEndpoints.GetEmployees, EndpointMethod.Get));
            // The non-v3 employeepositions path sits under its own id. The v3 variant registered
            // later under GetMobileTimeClockLocations is a separate string and a separate key, so
            // editing one does not affect the other.
            AddEndpoint(new Endpoint("/api/v1/company/location/employeepositions", EndpointName.FirstEndpoints.GetPositionsByLocationIdAndEmployeeId, EndpointMethod.Get));
            AddEndpoint(new Endpoint("/api/v1/company/location/positions", EndpointName.FirstEndpoints.GetPositionsByLocationId, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v2/company/stafflist", EndpointName.FirstEndpoints.GetStaffListByBatch, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/company/position", EndpointName.FirstEndpoints.GetPositionByPositionId, EndpointMethod.DynamicGet));

            // These paths are written with mixed case, and AddEndpoint stores each entry without
            // altering its URL. Any case handling therefore depends on whatever later uses the
            // string, not on this registry.
            AddEndpoint(new Endpoint("/securitylicense/getbycompanyId", EndpointName.SecondEndpoints.GetEmployeeSecurityLicenses, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/EmployeeRenewal/getbycompanyId", EndpointName.SecondEndpoints.GetEmployeeRenewals, EndpointMethod.DynamicGet));

            // A FirstEndpoints id whose path starts with neither /api/v1 nor /api/v2. The choice
            // of table depends only on the id, never on the shape of the path.
            AddEndpoint(new Endpoint("/api/guardhouse/getMobileGPSTrackingsv5", EndpointName.FirstEndpoints.GetDataLiveOperations, EndpointMethod.DynamicPost));

            // The placeholder sits inside the path rather than at its end, so this template needs
            // exactly one value, placed between employee and paycalendar.
            AddEndpoint(new Endpoint("/api/v1/employee/{0}/paycalendar", EndpointName.FirstEndpoints.GetEmployeePayCalendar, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/paysheet/payperiods", EndpointName.FirstEndpoints.GetPayPeriods, EndpointMethod.DynamicGet));

            AddEndpoint(new Endpoint("/api/v1/company/positionnotes/autocomplete", EndpointName.FirstEndpoints.GetPositionNotesAutoComplete, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/company/save/positionnote", EndpointName.FirstEndpoints.SavePositionNote, EndpointMethod.Post));

            AddEndpoint(new Endpoint("/api/v1/company/customer/positions", EndpointName.FirstEndpoints.GetCustomerSites, EndpointMethod.DynamicGet));

            // Shares the /company/{0}/company-configs/ prefix with
            // SecondEndpoints.GetCompanyConfig. Its last segment is the literal types instead of a
            // second placeholder, so this template needs only one value.
            AddEndpoint(new Endpoint("/company/{0}/company-configs/types", EndpointName.SecondEndpoints.GetMultipleCompanyConfigs, EndpointMethod.DynamicGet));

            //Renewals
            AddEndpoint(new Endpoint("/api/v1/selfservice/compliancelist", EndpointName.FirstEndpoints.GetComplianceRenewalList, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/selfservice/compliances", EndpointName.FirstEndpoints.GetRenewalTypes, EndpointMethod.Get));
            AddEndpoint(new Endpoint("/api/v1/complianceroletemplate/paginated/getcomplianceroletemplates", EndpointName.FirstEndpoints.GetComplianceRoleTemplates, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/compliance/check/draft", EndpointName.FirstEndpoints.HasDraftReport, EndpointMethod.DynamicGet));

            // Device session create and update register as DynamicPost, verify as DynamicGet, and
            // the delete entry below as Delete. All four are distinct ids on distinct paths.
            AddEndpoint(new Endpoint("/api/v1/devicesession/create", EndpointName.FirstEndpoints.CreateDeviceSession, EndpointMethod.DynamicPost));
            AddEndpoint(new Endpoint("/api/v1/devicesession/update", EndpointName.FirstEndpoints.UpdateDeviceSession, EndpointMethod.DynamicPost));
            AddEndpoint(new Endpoint("/api/v1/devicesession/verify", EndpointName.FirstEndpoints.VerifyDeviceSession, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/devicesession/delete", EndpointName.FirstEndpoints.DeleteDeviceSession, EndpointMethod.Delete));

            AddEndpoint(new Endpoint("/api/v1/employeeleavesetup/getactiveemployeeleavesetup", EndpointName.FirstEndpoints.GetEmployeeLeave, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/employee/accountInfoByPersonIdv2", EndpointName.FirstEndpoints.GetEmployeeAccountInfo, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/employee/getEmployeeAccountInfov2", EndpointName.FirstEndpoints.GetEmployeeAccountInfoByEmployeeId, EndpointMethod.DynamicGet));

            AddEndpoint(new Endpoint("/api/v1/schedule/mobile/myschedulev5", EndpointName.FirstEndpoints.GetEmployeeRosterSchedules, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/schedule/mobile/v2/teamschedule", EndpointName.FirstEndpoints.GetEmployeeTeamSchedule, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/schedule/mobile/customeraccount/guardroster", EndpointName.FirstEndpoints.GetCustomerPortalAccountGuardRoster, EndpointMethod.DynamicGet));

            // The three profile entries each use DynamicPost. The photo upload path lives under
            // /mvc while the other two sit under /account, and each resolves independently by its
            // id.
            AddEndpoint(new Endpoint("/account/v2/mobileUpdateUserInfo", EndpointName.FirstEndpoints.UpdateUserDetails, EndpointMethod.DynamicPost));
            AddEndpoint(new Endpoint("/account/v1/mobileUpdateProfilePhoto", EndpointName.FirstEndpoints.UpdateUserProfilePhoto, EndpointMethod.DynamicPost));
            AddEndpoint(new Endpoint("/mvc/photos/Upload", EndpointName.FirstEndpoints.UploadUserProfilePhoto, EndpointMethod.DynamicPost));

            AddEndpoint(new Endpoint("/api/v1/schedule/employee/confirmAllSchedulev3", EndpointName.FirstEndpoints.UpdateShiftConfirmation, EndpointMethod.Post));
            AddEndpoint(new Endpoint("/scheduleshiftoffer/accept", EndpointName.SecondEndpoints.ResponseShiftOffer, EndpointMethod.Post));

            AddEndpoint(new Endpoint("/api/v1/schedule/employee/acceptGroupShiftOfferNotification", EndpointName.FirstEndpoints.AcceptGroupShiftOfferNotification, EndpointMethod.Post));
            AddEndpoint(new Endpoint("/api/v1/schedule/employee/unseen/offeredshifts", EndpointName.FirstEndpoints.GetEmployeeUnseenOfferedShiftsCount, EndpointMethod.Post));
            // The unseen-count entry above registers as Post and this list entry as DynamicPost,
            // under v1 and v2 paths respectively. The method is taken from each entry exactly as
            // written.
            AddEndpoint(new Endpoint("/api/v2/schedule/employee/offeredshifts", EndpointName.FirstEndpoints.GetEmployeeOfferedShifts, EndpointMethod.DynamicPost));

            AddEndpoint(new Endpoint("/api/v1/employee/all", EndpointName.FirstEndpoints.GetBroadCastMessageEmployeeList, EndpointMethod.DynamicGet));

            //HR information
            AddEndpoint(new Endpoint("/api/v1/employee/getHumanResourceViewModel", EndpointName.FirstEndpoints.GetEmployeeHumanResourceDetailViewModel, EndpointMethod.Get));
            // Saving HR details and saving bank details both use DynamicPost, while reading the HR
            // view model, registered just above, uses Get.
            AddEndpoint(new Endpoint("/api/v1/employee/updateHumanResourceViewModel", EndpointName.FirstEndpoints.SaveHumanResourceDetail, EndpointMethod.DynamicPost));
            AddEndpoint(new Endpoint("/api/v1/employee/updateBankInformationv2", EndpointName.FirstEndpoints.SaveBankDetailWithAttachment, EndpointMethod.DynamicPost));

            AddEndpoint(new Endpoint("/api/v1/schedule/mobile/scheduleShift", EndpointName.FirstEndpoints.GetScheduledShiftDetails, EndpointMethod.DynamicGet));

            AddEndpoint(new Endpoint("/account/forgot-password-mobile", EndpointName.FirstEndpoints.SendPasswordReset, EndpointMethod.DynamicPost));

            //Post Shift Welfare Status
            AddEndpoint(new Endpoint("/api/v1/mobile/welfarecheck/submit", EndpointName.FirstEndpoints.WelfareCheckInitialResponse, EndpointMethod.Post));
            // Among the welfare check entries, the submit path above registers as Post, while this
            // check request path and the initial request path below use Get.
            AddEndpoint(new Endpoint("/api/v1/mobile/welfarecheck/checkRequestv2", EndpointName.FirstEndpoints.GetWelfareCheckDetails, EndpointMethod.Get));
            AddEndpoint(new Endpoint("/api/v1/mobile/getinitialrequest", EndpointName.FirstEndpoints.GetInitialEmployeeRequest, EndpointMethod.Get));

            AddEndpoint(new Endpoint("/api/v1/compliance/isclockedin", EndpointName.FirstEndpoints.IsEmployeeClockedIn, EndpointMethod.DynamicGet));

            // Ends with a slash after its single placeholder. Nothing in this class trims or
            // rewrites the template, so the trailing slash is part of what GetEndPoint returns.
            AddEndpoint(new Endpoint("/employee/lookup/{0}/", EndpointName.SecondEndpoints.GetEmployees, EndpointMethod.DynamicGet));

            // A SecondEndpoints id using DynamicPost. The method is stored per entry, independent
            // of which table the entry lands in.
            AddEndpoint(new Endpoint("/payrate/get-offeredshift-pay", EndpointName.SecondEndpoints.GetOfferedShiftPayRateDetails, EndpointMethod.DynamicPost));


            AddEndpoint(new Endpoint("/api/v1/selfservice/submit_renewal", EndpointName.FirstEndpoints.SubmitEmployeeRenewalRequest, EndpointMethod.Post));

            AddEndpoint(new Endpoint("/api/v1/selfservice/submit_security_license", EndpointName.FirstEndpoints.SubmitLicenseRequest, EndpointMethod.Post));

            AddEndpoint(new Endpoint("/api/v1/schedule/mobile/locations", EndpointName.FirstEndpoints.GetLocationsForEmployee, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/schedule/mobile/alllocations", EndpointName.FirstEndpoints.GetAllLocations, EndpointMethod.DynamicGet));
            // The v3 segment makes this a different string from the earlier employeepositions
            // path. The two would coexist anyway, because the key is the id, not the URL.
            AddEndpoint(new Endpoint("/api/v1/company/location/v3/employeepositions", EndpointName.FirstEndpoints.GetMobileTimeClockLocations, EndpointMethod.DynamicGet));
            // Uses Get while its neighbours use DynamicGet; the method is chosen entry by entry in
            // this list, and GetEndPoint returns whichever one is stored.
            AddEndpoint(new Endpoint("/api/site/timeclock/sitedetails", EndpointName.FirstEndpoints.GetMobileTimeClockPosition, EndpointMethod.Get));

            AddEndpoint(new Endpoint("/api/v1/schedule/mobile/locations/manager", EndpointName.FirstEndpoints.GetPaginatedLocations, EndpointMethod.DynamicGet));
            // A SecondEndpoints id with DynamicGet. Like the managed position entries further
            // down, it sits in the same list as the FirstEndpoints ids and is split off only by
            // AddEndpoint.
            AddEndpoint(new Endpoint("/customer/getmanagedcustomers", EndpointName.SecondEndpoints.GetManagedLocations, EndpointMethod.DynamicGet));

            // Saving an NFC checkpoint uses DynamicPost, while updating the tag state and
            // validating NFC, registered on the next two lines, both use DynamicGet.
            AddEndpoint(new Endpoint("/api/v1/nfc/checkpoint", EndpointName.FirstEndpoints.SaveNfcCheckPoint, EndpointMethod.DynamicPost));
            AddEndpoint(new Endpoint("/api/v1/nfc/updateistagdone", EndpointName.FirstEndpoints.UpdateNfcTagIsDone, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/nfc/validatenfc", EndpointName.FirstEndpoints.ValidateNfc, EndpointMethod.DynamicGet));

            //Payslip
            AddEndpoint(new Endpoint("/api/v1/mobile/payslip", EndpointName.FirstEndpoints.RequestEmployeePayslipAdvice, EndpointMethod.DynamicPost));
            AddEndpoint(new Endpoint("/api/v1/paysheet/paycycles/employee", EndpointName.FirstEndpoints.RequestEmployeePayCycles, EndpointMethod.DynamicGet));

            //Policy Documents
            AddEndpoint(new Endpoint("/api/v1/policydocument/employeepaginatedwithcount", EndpointName.FirstEndpoints.GetPaginatedPolicyDocumentsWithCount, EndpointMethod.DynamicGet));
            // Acknowledging a policy document with a signature and without one are two ids on two
            // paths, both DynamicPost. The remaining policy document entries below are DynamicGet
            // reads.
            AddEndpoint(new Endpoint("/api/v1/policydocument/acknowledgement", EndpointName.FirstEndpoints.SubmitAgreement, EndpointMethod.DynamicPost));
            AddEndpoint(new Endpoint("/api/v1/policydocument/acknowledgementsignature", EndpointName.FirstEndpoints.SubmitAgreementWithSignature, EndpointMethod.DynamicPost));
            AddEndpoint(new Endpoint("/api/v1/policydocument/requireddocumentcount", EndpointName.FirstEndpoints.GetRequiredDocumentBeforeShiftCount, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/policydocument/requireddocuments", EndpointName.FirstEndpoints.GetRequiredDocumentBeforeShift, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/policydocument/shiftdocuments", EndpointName.FirstEndpoints.GetShiftDocuments, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/policydocument/policydocumentunacknowledgecount", EndpointName.FirstEndpoints.GetUnacknowledgedDocumentCount, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/policydocument/confirmedshiftdocuments", EndpointName.FirstEndpoints.GetConfirmedShiftDocument, EndpointMethod.DynamicGet));


            AddEndpoint(new Endpoint("/api/v1/schedule/mobile/position/manager", EndpointName.FirstEndpoints.RequestEmployeeManagedLocations, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/position/GetSitesByCustomer", EndpointName.SecondEndpoints.GetManagedPositions, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/position/GetSitesWithDetailByCustomer", EndpointName.SecondEndpoints.GetManagedPositionsWithDetail, EndpointMethod.DynamicGet));

            AddEndpoint(new Endpoint("/api/v1/renewal/employee", EndpointName.FirstEndpoints.GetRenewals, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/employee/licenses", EndpointName.FirstEndpoints.GetLicense, EndpointMethod.DynamicGet));

            AddEndpoint(new Endpoint("/api/v2/schedule/publishdetails/person", EndpointName.FirstEndpoints.GetPublishByPersonDetails, EndpointMethod.DynamicGet));
            // SecondEndpoints.GetShiftTobePublish sits beside the FirstEndpoints publish details
            // entry. The id groups, not the paths, determine where each one is stored.
            AddEndpoint(new Endpoint("/schedule/schedule-publish-details", EndpointName.SecondEndpoints.GetShiftTobePublish, EndpointMethod.DynamicGet));

            AddEndpoint(new Endpoint("/api/v1/schedule/mobile/publishShifts/v3", EndpointName.FirstEndpoints.PublishShifts, EndpointMethod.DynamicPost));

            AddEndpoint(new Endpoint("/schedule/shift-details", EndpointName.SecondEndpoints.GetShiftSupplementaryDetails, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/schedule/overtime-publish-approval", EndpointName.SecondEndpoints.GetOvertimePublishApproval, EndpointMethod.DynamicGet));

            // The device registration and status update here are FirstEndpoints Post entries. The
            // subscribe, unsubscribe and register entries below are SecondEndpoints Post entries
            // under /pushnotificationrecipient.
            AddEndpoint(new Endpoint("/api/v1/pushnotif/registerDevice", EndpointName.FirstEndpoints.SaveNotificationRegistration, EndpointMethod.Post));
            AddEndpoint(new Endpoint("/api/v1/pushnotif/updatestatus", EndpointName.FirstEndpoints.UpdatePublishNotificationStatus, EndpointMethod.Post));

            AddEndpoint(new Endpoint("/pushnotificationrecipient/Subscribe", EndpointName.SecondEndpoints.SubscribePushNotificationRecipient, EndpointMethod.Post));
            AddEndpoint(new Endpoint("/pushnotificationrecipient/Unsubscribe", EndpointName.SecondEndpoints.UnsubscribePushNotificationRecipient, EndpointMethod.Post));
            AddEndpoint(new Endpoint("/pushnotificationrecipient/register", EndpointName.SecondEndpoints.RegisterAndroidToken, EndpointMethod.Post));

            AddEndpoint(new Endpoint("/api/v1/timesheet/report/timeclockreport", EndpointName.FirstEndpoints.GetTimeSheetReport, EndpointMethod.DynamicGet));
            // The time clock report download registers as Post under /mvc/download. It is separate
            // from the DynamicGet report entry above, with its own id and path.
            AddEndpoint(new Endpoint("/mvc/download/TimeClockReport", EndpointName.FirstEndpoints.GetTimeSheetReportPdf, EndpointMethod.Post));

            AddEndpoint(new Endpoint("/api/v2/schedule/mobile/shifts", EndpointName.FirstEndpoints.GetLocationShifts, EndpointMethod.DynamicPost));

            AddEndpoint(new Endpoint("/api/v2/schedule/mobile/manager/shifts", EndpointName.FirstEndpoints.GetManagerShiftsByCustomer, EndpointMethod.DynamicGet));

            AddEndpoint(new Endpoint("/api/v2/schedule/shift/mobile/manager/list/context", EndpointName.FirstEndpoints.GetScheduleShiftSupplementaryDetails, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/schedule/sharedshift/mobile/manager/list/context", EndpointName.FirstEndpoints.GetSharedShiftSupplementaryDetails, EndpointMethod.DynamicGet));

            // The three schedule write entries here all use DynamicPost: add and update under v1,
            // and UpdateAndUnpublishShift under the v3 /schedule/update path. The version segment
            // keeps the two update paths apart, and their ids keep the keys apart.
            AddEndpoint(new Endpoint("/api/v1/schedule/add", EndpointName.FirstEndpoints.SaveShiftv2, EndpointMethod.DynamicPost));
            AddEndpoint(new Endpoint("/api/v1/schedule/update", EndpointName.FirstEndpoints.UpdateShift, EndpointMethod.DynamicPost));
            AddEndpoint(new Endpoint("/api/v3/schedule/update", EndpointName.FirstEndpoints.UpdateAndUnpublishShift, EndpointMethod.DynamicPost));

            AddEndpoint(new Endpoint("/api/v1/schedule/mobile/notes", EndpointName.FirstEndpoints.GetDayNotes, EndpointMethod.DynamicPost));
            // One path, /api/v1/schedule/mobile/daynote, is registered here and on the next two
            // lines under AddDayNote, UpdateDayNote and DeleteDayNote, with Post, Put and Delete.
            // Keying by id keeps all three. If the tables were keyed by URL, the second Add would
            // throw ArgumentException.
            AddEndpoint(new Endpoint("/api/v1/schedule/mobile/daynote", EndpointName.FirstEndpoints.AddDayNote, EndpointMethod.Post));
            AddEndpoint(new Endpoint("/api/v1/schedule/mobile/daynote", EndpointName.FirstEndpoints.UpdateDayNote, EndpointMethod.Put));
            AddEndpoint(new Endpoint("/api/v1/schedule/mobile/daynote", EndpointName.FirstEndpoints.DeleteDayNote, EndpointMethod.Delete));

            // DeleteShift registers with Put rather than Delete. GetEndPoint returns whatever
            // method is stored here, unchanged.
            AddEndpoint(new Endpoint("/api/v1/schedule/delete", EndpointName.FirstEndpoints.DeleteShift, EndpointMethod.Put));


            AddEndpoint(new Endpoint("/api/v1/schedule/skillmatch/shift/employees", EndpointName.FirstEndpoints.GetEmployeesByShiftDetailsV2, EndpointMethod.DynamicGet));

            AddEndpoint(new Endpoint("/api/v1/schedule/mobile/employee/shiftconflict", EndpointName.FirstEndpoints.GetMobileShiftConflict, EndpointMethod.DynamicPost));

            AddEndpoint(new Endpoint("/api/v1/schedule/employee/work/hours", EndpointName.FirstEndpoints.GetEmployeeWorkHours, EndpointMethod.DynamicGet));

            // Leave types and leave details use DynamicGet, and saving a leave request uses
            // DynamicPost under a v2 path.
            AddEndpoint(new Endpoint("/api/v1/schedule/leavetypes", EndpointName.FirstEndpoints.GetLeaveTypes, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v2/schedule/employee/leave/update", EndpointName.FirstEndpoints.SaveLeaveRequest, EndpointMethod.DynamicPost));
            AddEndpoint(new Endpoint("/api/v1/schedule/mobile/leavedetails", EndpointName.FirstEndpoints.GetLeaveDetail, EndpointMethod.DynamicGet));

            // The count and list entries for publishing to subcontractors and to customers are
            // four separate ids over four paths, all DynamicGet.
            AddEndpoint(new Endpoint("/api/v1/scheduleshiftpublishsharing/getpublishtosubcontractorcount", EndpointName.FirstEndpoints.GetPublishToSubcontractorCount, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/scheduleshiftpublishsharing/getpublishtocustomercount", EndpointName.FirstEndpoints.GetPublishToCustomerCount, EndpointMethod.DynamicGet));

            AddEndpoint(new Endpoint("/api/v1/scheduleshiftpublishsharing/getpublishtocustomer", EndpointName.FirstEndpoints.GetPublishToCustomerList, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/scheduleshiftpublishsharing/getpublishtosubcontractor", EndpointName.FirstEndpoints.GetPublishToSubcontractorList, EndpointMethod.DynamicGet));

            // These two share entries spell scheduleShiftPublishSharing in camel case, while the
            // read entries above use the lowercase form. Each string is kept exactly as written.
            AddEndpoint(new Endpoint("/api/v1/scheduleShiftPublishSharing/sendShiftToSubcontractor", EndpointName.FirstEndpoints.ShareToSubcontractor, EndpointMethod.Post));
            AddEndpoint(new Endpoint("/api/v1/scheduleShiftPublishSharing/sendShiftToCustomer", EndpointName.FirstEndpoints.ShareToCustomer, EndpointMethod.Post));

            AddEndpoint(new Endpoint("/api/v1/schedule/customer/rate/default", EndpointName.FirstEndpoints.GetDefaultCustomerRate, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/schedule/customer/rate/getbycustomer", EndpointName.FirstEndpoints.GetCustomerRates, EndpointMethod.DynamicGet));

            AddEndpoint(new Endpoint("/api/v1/schedule/shift/default/rate", EndpointName.FirstEndpoints.GetDefaultPayGroupOption, EndpointMethod.DynamicGet));
            // Needs three positional values, {0}, {1} and {2}, each a whole path segment.
            // GetEndPoint returns the template with all three still in place.
            AddEndpoint(new Endpoint("/paygroup/getPayGroupsByCompany/{0}/{1}/{2}", EndpointName.SecondEndpoints.GetPayGroupOptions, EndpointMethod.DynamicGet));


            // A SecondEndpoints entry registered as DynamicPost. Its method is stored like every
            // other, regardless of its table.
            AddEndpoint(new Endpoint("/schedule/get-schedule-max-hours", EndpointName.SecondEndpoints.GetShiftExcessHour, EndpointMethod.DynamicPost));

            AddEndpoint(new Endpoint("/api/v1/schedule/shift/mobile/compliancestatus", EndpointName.FirstEndpoints.GetEmployeeCriticalComplianceStatus, EndpointMethod.DynamicGet));

            


            AddEndpoint(new Endpoint("/subcontractor/getsubcontractorshiftdetails", EndpointName.SecondEndpoints.GetSubContractorSupplementaryDetails, EndpointMethod.DynamicGet));

            //Site Location
            AddEndpoint(new Endpoint("/api/v1/sitelocation/getsitelocationbyid", EndpointName.FirstEndpoints.RequestSiteLocationDetail, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/sitelocation/getsitelocations", EndpointName.FirstEndpoints.GetPaginatedSiteLocations, EndpointMethod.DynamicGet));

            // Needs three values. The AddSiteLocationNfc entry below uses the same prefix with
            // only {0} and {1}, so the two templates differ in segment count as well as in method:
            // Put here, DynamicPost there.
            AddEndpoint(new Endpoint("/company/{0}/sitelocation/{1}/{2}", EndpointName.SecondEndpoints.UpdateSiteLocationNfc, EndpointMethod.Put));
            AddEndpoint(new Endpoint("/company/{0}/sitelocation/{1}", EndpointName.SecondEndpoints.AddSiteLocationNfc, EndpointMethod.DynamicPost));

            // The time clock context entries are four ids on four paths, all DynamicGet. The
            // mobile ones sit under /api/mobile and the others under /api/TimeClock.
            AddEndpoint(new Endpoint("/api/TimeClock/v5/Context", EndpointName.FirstEndpoints.GetEmployeeScheduleWithTimeClock, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/TimeClock/forceclockout/Context", EndpointName.FirstEndpoints.GetForceClockOutContext, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/mobile/TimeClock/Context", EndpointName.FirstEndpoints.GetTimeClockContext, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/mobile/MobileTimeClock/Context", EndpointName.FirstEndpoints.GetMobileTimeClockContext, EndpointMethod.DynamicGet));
            // AddTimeClockEntry and MobileTimeClockStartBreak share the v4 ClockIn path, and
            // MobileTimeClockEndBreak and UpdateTimeClockEntry below share the v3 ClockOut path.
            // Each is its own key, so all four stay retrievable, each with Post.
            AddEndpoint(new Endpoint("/api/mobile/TimeClock/v4/ClockIn", EndpointName.FirstEndpoints.AddTimeClockEntry, EndpointMethod.Post));
            AddEndpoint(new Endpoint("/api/mobile/TimeClock/v4/ClockIn", EndpointName.FirstEndpoints.MobileTimeClockStartBreak, EndpointMethod.Post));
            AddEndpoint(new Endpoint("/api/v3/mobile/TimeClock/ClockOut", EndpointName.FirstEndpoints.MobileTimeClockEndBreak, EndpointMethod.Post));
            AddEndpoint(new Endpoint("/api/TimeClock/AddTimeSheetNote", EndpointName.FirstEndpoints.AddTimeSheetNote, EndpointMethod.Post));
            AddEndpoint(new Endpoint("/api/v3/mobile/TimeClock/ClockOut", EndpointName.FirstEndpoints.UpdateTimeClockEntry, EndpointMethod.Post));
            AddEndpoint(new Endpoint("/api/mobile/employees/sendpins", EndpointName.FirstEndpoints.SendPinsToEmployees, EndpointMethod.Post));
            // A Get entry with a fixed path; the template has no placeholders to fill.
            AddEndpoint(new Endpoint("/api/mobile/TimeClock/HaveOpenTimeClock", EndpointName.FirstEndpoints.GetUserHaveOpenTimeClockEntry, EndpointMethod.Get));
            AddEndpoint(new Endpoint("/api/mobile/MobileTimeClock/log/add", EndpointName.FirstEndpoints.AddMobileTimeClockLog, EndpointMethod.Post));

            AddEndpoint(new Endpoint("/api/v1/qrcode/addCheckpointlog", EndpointName.FirstEndpoints.AddQrCheckpoint, EndpointMethod.Post));


            AddEndpoint(new Endpoint("/api/timeclock/manager/context", EndpointName.FirstEndpoints.GetManagerTimeClockContext, EndpointMethod.DynamicGet));


            AddEndpoint(new Endpoint("/api/v1/timesheet/mobile/approvedtimesheet", EndpointName.FirstEndpoints.GetApprovedTimeSheet, EndpointMethod.Get));
            AddEndpoint(new Endpoint("/api/v1/qrcode/validateqr", EndpointName.FirstEndpoints.ValidateQr, EndpointMethod.DynamicGet));

            // The approved, unapproved and staff timesheet entry lists use DynamicPost, while the
            // notes read between them uses DynamicGet.
            AddEndpoint(new Endpoint("/api/v1/timesheet/mobile/entries", EndpointName.FirstEndpoints.GetApprovedTimeSheets, EndpointMethod.DynamicPost));
            AddEndpoint(new Endpoint("/api/v1/timesheet/mobile/unapprovedentries", EndpointName.FirstEndpoints.GetUnApprovedTimeSheets, EndpointMethod.DynamicPost));
            AddEndpoint(new Endpoint("/api/v1/timesheet/mobile/gettimesheetnotes", EndpointName.FirstEndpoints.GetTimeSheetNotes, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/timesheet/mobile/employeeTimesheetEntries", EndpointName.FirstEndpoints.GetStaffTimesheetEntries, EndpointMethod.DynamicPost));

            AddEndpoint(new Endpoint("/api/v1/timesheet/mobile/savetimesheet", EndpointName.FirstEndpoints.SaveTimesheet, EndpointMethod.Post));

            AddEndpoint(new Endpoint("/api/v1/timesheet/mobile/entrytypes", EndpointName.FirstEndpoints.GetTimesheetEntryTypes, EndpointMethod.DynamicGet));

            // DeleteTimesheet uses the Delete method on the unscheduledEntry path. The update
            // entry below uses Put on a v2 details path.
            AddEndpoint(new Endpoint("/api/v1/timesheet/mobile/unscheduledEntry", EndpointName.FirstEndpoints.DeleteTimesheet, EndpointMethod.Delete));
            AddEndpoint(new Endpoint("/api/v1/timesheet/mobile/updatetimesheetdetailsv2", EndpointName.FirstEndpoints.UpdateTimesheet, EndpointMethod.Put));
            // GetMyTimeSheets uses Post on one path, and GetMyTimeSheetsV2 uses DynamicGet on a v2
            // path. The V2 suffix is part of the id, so both are kept.
            AddEndpoint(new Endpoint("/api/v1/timesheet/mobile/getmytimesheets", EndpointName.FirstEndpoints.GetMyTimeSheets, EndpointMethod.Post));
            AddEndpoint(new Endpoint("/api/v1/timesheet/mobile/getmytimesheetsv2", EndpointName.FirstEndpoints.GetMyTimeSheetsV2, EndpointMethod.DynamicGet));

            AddEndpoint(new Endpoint("/api/v1/timesheet/mobile/employee/upsert", EndpointName.FirstEndpoints.AddUpdateEmployeeEntry, EndpointMethod.Post));
            // The {0} at the end of the path is the only value this Delete template needs.
            AddEndpoint(new Endpoint("/api/v1/timesheet/employee/delete/{0}", EndpointName.FirstEndpoints.DeleteEmployeeTimesheetEntry, EndpointMethod.Delete));

            AddEndpoint(new Endpoint("/api/v1/timesheet/mobile/timeclock", EndpointName.FirstEndpoints.GetTimeClockEntries, EndpointMethod.Get));

            // A SecondEndpoints id registered with Post among FirstEndpoints timesheet entries.
            // AddEndpoint decides its table from the id alone.
            AddEndpoint(new Endpoint("/timesheet/process-pay-service", EndpointName.SecondEndpoints.ProcessPayService, EndpointMethod.Post));

            AddEndpoint(new Endpoint("/api/v1/trainingmodule/videos", EndpointName.FirstEndpoints.GetTrainingVideoList, EndpointMethod.DynamicGet));

            //Compliance
            AddEndpoint(new Endpoint("/api/v1/incidentreport/numbersetquestion", EndpointName.FirstEndpoints.GetNumberTypeDetails, EndpointMethod.DynamicGet));
            // The compliance question and option reads are all DynamicGet. Each has its own id and
            // path, so the plain and formtemplate variants resolve separately.
            AddEndpoint(new Endpoint("/api/v1/incidentreport/options", EndpointName.FirstEndpoints.GetOptions, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/incidentreport/checkpoint/options", EndpointName.FirstEndpoints.GetCheckpointOptions, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/incidentreport/question", EndpointName.FirstEndpoints.GetQuestionDetails, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/incidentreport/formtemplate/question", EndpointName.FirstEndpoints.GetTemplateQuestionDetails, EndpointMethod.DynamicGet));

            // UpdateReport and SaveReport share the v4 incidentreport path but differ in method:
            // Put here, DynamicPost on the next line. Both are kept because they are registered
            // under different ids.
            AddEndpoint(new Endpoint("/api/v4/compliance/incidentreport", EndpointName.FirstEndpoints.UpdateReport, EndpointMethod.Put));
            AddEndpoint(new Endpoint("/api/v4/compliance/incidentreport", EndpointName.FirstEndpoints.SaveReport, EndpointMethod.DynamicPost));

            AddEndpoint(new Endpoint("/api/v1/incidentreport/formtemplate", EndpointName.FirstEndpoints.GetComplianceTemplate, EndpointMethod.DynamicGet));
            // The formtemplate/paginated path appears under v1 for GetTemplates and under v2 for
            // GetPatrolSiteTemplates on the next line. The version segment is the only textual
            // difference between the two URLs.
            AddEndpoint(new Endpoint("/api/v1/incidentreport/formtemplate/paginated", EndpointName.FirstEndpoints.GetTemplates, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v2/incidentreport/formtemplate/paginated", EndpointName.FirstEndpoints.GetPatrolSiteTemplates, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/compliance/incidentreportpdf", EndpointName.FirstEndpoints.GetCompliancePdf, EndpointMethod.DynamicGet));

            AddEndpoint(new Endpoint("/api/v1/incidentreport/formtemplate/setquestion", EndpointName.FirstEndpoints.GetTemplateNumberTypeDetails, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/incidentreport/formtemplate/options", EndpointName.FirstEndpoints.GetTemplateOptions, EndpointMethod.DynamicGet));

            AddEndpoint(new Endpoint("/api/v1/compliance/incidentreportbysitenotimeclock/paginated", EndpointName.FirstEndpoints.GetSubmittedReportsBySiteNoTimeClock, EndpointMethod.DynamicGet));

            AddEndpoint(new Endpoint("/api/v1/incidentreport/paginated", EndpointName.FirstEndpoints.GetSubmittedtReports, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/incidentreport/submittedreport", EndpointName.FirstEndpoints.GetComplianceSubmittedTemplate, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/compliance/paginatedcompliancebyposition", EndpointName.FirstEndpoints.GetComplianceByPosition, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/compliance/incidentreportbysite/paginated", EndpointName.FirstEndpoints.GetSubmittedReportsBySite, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/api/v1/incidentreport/config", EndpointName.FirstEndpoints.GetIncidentReportConfig, EndpointMethod.DynamicGet));

            // The template lookup and its lookup-edge variant each need one value, {0}. The suffix
            // alone separates the two paths.
            AddEndpoint(new Endpoint("/company/{0}/ComplianceFormTemplate/lookup", EndpointName.SecondEndpoints.GetIncidentReportTemplates, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/company/{0}/ComplianceFormTemplate/lookup-edge", EndpointName.SecondEndpoints.GetIncidentReportManagedTemplates, EndpointMethod.DynamicGet));

            //Patrol Management
            AddEndpoint(new Endpoint("/patrolsite/getpaged", EndpointName.SecondEndpoints.GetPagedPatrolSites, EndpointMethod.DynamicGet));

            // Needs three positional values. The site contact, site code and location checkpoint
            // getbyid templates below follow the same three-placeholder pattern.
            AddEndpoint(new Endpoint("/patrolsite/getbyid/{0}/{1}/{2}", EndpointName.SecondEndpoints.GetPatrolSiteDetails, EndpointMethod.DynamicGet));

            AddEndpoint(new Endpoint("/patrolactivity/save", EndpointName.SecondEndpoints.StartPatrolActivity, EndpointMethod.Post));
            // Two positional values close the path, {0} then {1}.
            AddEndpoint(new Endpoint("/patrolactivity/lastinrangeactivity-new/{0}/{1}", EndpointName.SecondEndpoints.GetEmployeeLastInRangeActivity, EndpointMethod.DynamicGet));

            // Three placeholders followed by the literal segment true, which is part of the stored
            // template and is not supplied by a caller.
            AddEndpoint(new Endpoint("/patrolsitecontact/getbyid/{0}/{1}/{2}/true", EndpointName.SecondEndpoints.GetPatrolSiteContactList, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/patrolsitecode/getbyid/{0}/{1}/{2}", EndpointName.SecondEndpoints.GetPatrolSiteCodes, EndpointMethod.DynamicGet));

            // NFC and QR scans are saved with Post under /patrolactivity/save/nfc and /save/qr.
            // Marking an NFC tag done uses Put under a different controller path.
            AddEndpoint(new Endpoint("/patrolactivity/save/nfc", EndpointName.SecondEndpoints.ScanPatrolSiteNfc, EndpointMethod.Post));

            AddEndpoint(new Endpoint("/patrolactivity/save/qr", EndpointName.SecondEndpoints.ScanPatrolSiteQr, EndpointMethod.Post));
            AddEndpoint(new Endpoint("/patrolnfcdetail/updateistagdone", EndpointName.SecondEndpoints.UpdateNfcDetailHasTagged, EndpointMethod.Put));

            // {0} sits after company and {1} closes the path, so two values are needed.
            AddEndpoint(new Endpoint("/company/{0}/incidentcallout/last-docket-number/{1}", EndpointName.SecondEndpoints.GetLastDocketNumber, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/patrolsitelocationcheckpoint/getbyid/{0}/{1}/{2}", EndpointName.SecondEndpoints.GetPatrolSiteLocationCheckpointById, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/patrolsitelocationcheckpoint/getpaged", EndpointName.SecondEndpoints.GetPatrolSiteLocationCheckpointByPatrolSiteId, EndpointMethod.DynamicGet));
            // Location checkpoints are saved with DynamicPost and updated with Put, as two
            // separate ids on separate paths.
            AddEndpoint(new Endpoint("/patrolsitelocationcheckpoint/save", EndpointName.SecondEndpoints.SavePatrolSiteLocationCheckpoint, EndpointMethod.DynamicPost));
            AddEndpoint(new Endpoint("/patrolsitelocationcheckpoint/update", EndpointName.SecondEndpoints.UpdatePatrolSiteLocationCheckpoint, EndpointMethod.Put));
            AddEndpoint(new Endpoint("/patrolsitelocationcheckpoint/qrcode/scan", EndpointName.SecondEndpoints.ValidatePatrolSiteQrScan, EndpointMethod.DynamicPost));
            AddEndpoint(new Endpoint("/patrolsitelocationcheckpoint/nfc/scan", EndpointName.SecondEndpoints.ValidatePatrolSiteNfcScan, EndpointMethod.DynamicPost));
            // Three placeholders, the same pattern as the getbyid checkpoint template above.
            AddEndpoint(new Endpoint("/patrolsitelocationcheckpoint/getallbypatrolsiteid/{0}/{1}/{2}", EndpointName.SecondEndpoints.GetPatrolSiteLocationCheckpoints, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/patrolsitedocument/getpaged", EndpointName.SecondEndpoints.GetPatrolSiteDocumentsByPatrolSiteId, EndpointMethod.DynamicGet));

            AddEndpoint(new Endpoint("/employeedocument/getpaged", EndpointName.SecondEndpoints.GetPagedMyDocuments, EndpointMethod.DynamicGet));
            // One of two GetStream entries, the other being the digital occurrence export.
            // PostStream appears once, on the self-employed invoice PDF entry.
            AddEndpoint(new Endpoint("/employeedocument/getfile", EndpointName.SecondEndpoints.GetEmployeeDocumentFile, EndpointMethod.GetStream));

            //Patrol Management (SitePositions)
            AddEndpoint(new Endpoint("/position/{0}/paginated-site-positions", EndpointName.SecondEndpoints.GetPagedSitePosition, EndpointMethod.DynamicGet));
            // Site position defaults are read with DynamicPost. The paginated entry above needs
            // one value inside the path; this one needs none.
            AddEndpoint(new Endpoint("/position/get-site-position-defaults", EndpointName.SecondEndpoints.GetSitePositionDefaults, EndpointMethod.DynamicPost));

            // Client Portal Management (Recurring Invoices)
            AddEndpoint(new Endpoint("/company/{0}/recurringInvoice/CreateDraft", EndpointName.SecondEndpoints.CreateRecurringDraftInvoice, EndpointMethod.Post));

            //Incident Report Management
            AddEndpoint(new Endpoint("/company/{0}/incidentreport/getpaged", EndpointName.SecondEndpoints.GetPageManagedIncidentReports, EndpointMethod.DynamicGet));
            // The managed incident report entries share the /company/{0}/incidentreport/ prefix.
            // The getpaged, isactionrequired and employees entries end in fixed segments and need
            // one value each.
            AddEndpoint(new Endpoint("/company/{0}/incidentreport/isactionrequired", EndpointName.SecondEndpoints.GetActionRequiredStatus, EndpointMethod.DynamicGet));
            // Ends in a second placeholder rather than a fixed word, so this Put template needs
            // two values, {0} and {1}.
            AddEndpoint(new Endpoint("/company/{0}/incidentreport/{1}", EndpointName.SecondEndpoints.UpdateIncidentReportStatus, EndpointMethod.Put));
            AddEndpoint(new Endpoint("/company/{0}/incidentreport/employees", EndpointName.SecondEndpoints.GetClockedEmployees, EndpointMethod.DynamicGet));

            // Runsheets
            AddEndpoint(new Endpoint("/company/{0}/employee/{1}/RunsheetSession", EndpointName.SecondEndpoints.GetActiveRunsheet, EndpointMethod.DynamicGet));
            // The runsheet templates carry {0} after company and {1} after employee. The session
            // status entry below adds {2} before UpdateSessionStatus.
            AddEndpoint(new Endpoint("/company/{0}/employee/{1}/RunsheetSession/GetRunsheetsForTheDay", EndpointName.SecondEndpoints.GetRunsheetsForTheDay, EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/company/{0}/employee/{1}/RunsheetSession/StartRunsheet", EndpointName.SecondEndpoints.StartRunsheetSession, EndpointMethod.DynamicPost));
            // Three positional values, with {2} between RunsheetSession and UpdateSessionStatus
            // rather than at the end.
            AddEndpoint(new Endpoint("/company/{0}/employee/{1}/RunsheetSession/{2}/UpdateSessionStatus", EndpointName.SecondEndpoints.EndRunsheetSession, EndpointMethod.DynamicPost));

            //WageAdvancement
            AddEndpoint(new Endpoint("/wageadvancement/available-funds", EndpointName.SecondEndpoints.GetEmployeeWadgeAdvancementAvailableFund, EndpointMethod.DynamicGet));
            // Adding and withdrawing funds use DynamicPost, while the available funds and paged
            // history reads use DynamicGet.
            AddEndpoint(new Endpoint("/wageadvancement/add-fund", EndpointName.SecondEndpoints.AddWageAdvancementFundViaTimeClockEntryId, EndpointMethod.DynamicPost));
            AddEndpoint(new Endpoint("/wageadvancement/withdraw", EndpointName.SecondEndpoints.WithdraWageAdvancementFund, EndpointMethod.DynamicPost));
            AddEndpoint(new Endpoint("/wageadvancement/pagedhistory", EndpointName.SecondEndpoints.GetEmployeeWadgeAdvancementHistory, EndpointMethod.DynamicGet));
            

            //Digital Occurence Log
            AddEndpoint(new Endpoint("/company/{0}/digitaloccurencelog/getpaged", EndpointName.SecondEndpoints.GetDigitalOccurenceLogs, EndpointMethod.DynamicGet));
            // Written without spaces after the commas, but it is the same AddEndpoint registration
            // as the others. This Put template needs one value.
            AddEndpoint(new Endpoint("/company/{0}/digitaloccurencelog/updateIsShowToCustomer",EndpointName.SecondEndpoints.UpdateDigitalOccurenceShowToCustomer,EndpointMethod.Put));
            AddEndpoint(new Endpoint("/company/{0}/digitaloccurencelog/getpagedDetail", EndpointName.SecondEndpoints.GetDigitalOccurenceDetails, EndpointMethod.DynamicGet));
            // The export is one of two GetStream entries, and it needs one value, {0}.
            AddEndpoint(new Endpoint("/company/{0}/digitaloccurencelog/export", EndpointName.SecondEndpoints.GetDigitalOccurencePDF, EndpointMethod.GetStream));
            AddEndpoint(new Endpoint("/company/{0}/digitaloccurencelog/getsitepaged", EndpointName.SecondEndpoints.GetSiteDigitalOccurenceDetails, EndpointMethod.DynamicGet));
            //Onboard
            AddEndpoint(new Endpoint("/onboard/check", EndpointName.SecondEndpoints.GetOnboardStatus, EndpointMethod.Get));

            //Actionlog
            AddEndpoint(new Endpoint("/actionlog/add", EndpointName.SecondEndpoints.AddActionLog, EndpointMethod.DynamicPost));

            //Employee Self Employed Invoice
            AddEndpoint(new Endpoint("/employeeSelfEmployedInvoice/paycycles", EndpointName.SecondEndpoints.GetSelfEmployedPayCycle,EndpointMethod.DynamicGet));
            // Among the self-employed invoice entries, the reads use DynamicGet, the paysheet
            // details and generate calls use DynamicPost, and the PDF entry uses PostStream.
            AddEndpoint(new Endpoint("/employeeSelfEmployedInvoice/paysheet/details", EndpointName.SecondEndpoints.GetSelfEmployedInvoicesByPayPeriod,EndpointMethod.DynamicPost));
            AddEndpoint(new Endpoint("/employeeSelfEmployedInvoice/employee/invoice-number", EndpointName.SecondEndpoints.GetLatestInvoiceNumber,EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/employeeSelfEmployedInvoice/paycycles/invoice-number", EndpointName.SecondEndpoints.GetGeneratedSelfEmployedInvoices,EndpointMethod.DynamicGet));
            AddEndpoint(new Endpoint("/employeeSelfEmployedInvoice/generate-invoice", EndpointName.SecondEndpoints.GenerateSelfEmployedInvoice,EndpointMethod.DynamicPost));
            AddEndpoint(new Endpoint("/employeeSelfEmployedInvoice/self-employed-invoice", EndpointName.SecondEndpoints.GetGeneratedSelfEmployedInvoiceDetails,EndpointMethod.DynamicGet));
            // The only PostStream registration in the list. Its path extends the
            // self-employed-invoice path just above, but as a separate id it is a separate key.
            AddEndpoint(new Endpoint("/employeeSelfEmployedInvoice/self-employed-invoice/pdf", EndpointName.SecondEndpoints.GetGeneratedSelfEmployedInvoiceDetailsPdf,EndpointMethod.PostStream));

            //Attachment
            AddEndpoint(new Endpoint("/company/{0}/file/upload", EndpointName.SecondEndpoints.UploadFile, EndpointMethod.DynamicPost));
            // Upload and delete both use DynamicPost with one value, {0}. This is the last Add;
            // once it returns, the registry is complete and Instance() can store it.
            AddEndpoint(new Endpoint("/company/{0}/file/delete", EndpointName.SecondEndpoints.DeleteFile, EndpointMethod.DynamicPost));
        }

        /// <summary>
        /// Picks the table with the same IsIn test that AddEndpoint uses, then looks up by Key(). An
        /// id that was never registered makes the dictionary indexer throw KeyNotFoundException. It
        /// does not return null.
        /// </summary>
        public static Endpoint GetEndPoint(EndpointId endpointId)
        {
            // Only the chosen branch of the conditional runs, so Key() is computed once per
            // lookup. Instance() appears in both branches but builds the registry only on first
            // use. For example, an id that passes IsIn(EndpointName.SecondEndpointId) is looked up
            // in Endpoint2 alone, and even if Endpoint1 held an equal key, that entry would not be
            // returned.
            Endpoint endPoint = endpointId.IsIn(EndpointName.SecondEndpointId) ? Instance().Endpoint2[endpointId.Key()] : Instance().Endpoint1[endpointId.Key()];
            // Builds a new Endpoint from the stored URL, id and method instead of handing out the
            // stored object. Assigning to members of the result therefore leaves the registered
            // entry as it was.
            return new Endpoint(endPoint.URL, endPoint.EndpointId, endPoint.EndpointMethod);
        }

        /// <summary>
        /// Called only from the constructor. It inserts with Dictionary.Add, which throws
        /// ArgumentException on a key already present in that table rather than overwriting it, and
        /// ArgumentNullException if Key() returns null.
        /// </summary>
        void AddEndpoint(Endpoint endpoint)
        {
            // IsIn is evaluated once per entry at registration. Nothing in this class moves an
            // entry between tables afterwards, so an id's table is settled when the constructor
            // runs.
            if (endpoint.EndpointId.IsIn(EndpointName.SecondEndpointId))
            {
                // A repeated key in Endpoint2 throws here instead of replacing the earlier entry,
                // so a duplicate registration shows up as soon as the registry is first built.
                Endpoint2.Add(endpoint.EndpointId.Key(), endpoint);
            }
            else
            {
                // The same rule holds for Endpoint1. For example, registering
                // FirstEndpoints.UpdateShift twice would make the second Add throw, end the
                // constructor early and leave _instance null, so the next Instance() call would
                // try the full build again.
                Endpoint1.Add(endpoint.EndpointId.Key(), endpoint);
            }
        }
    }
}
