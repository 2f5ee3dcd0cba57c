/*
 * Keeps the signed-in user's identity, role, feature switches, push notification details and
 * device session in the platform settings store through static properties, so any code can read
 * them without passing objects around. Each property reads its own string key with a fallback
 * default and writes straight back on set; nothing is cached in memory, so every read and write
 * goes to the store. The one exception is CompanyStartOfWeek, a plain static field. Role checks
 * build on the stored role string. ResetDefaults returns the user-specific values, including those
 * in the nested classes, to their defaults. A few complex values are kept as JSON text through
 * Json.NET.
 */
using System;
using Newtonsoft.Json;
using GalbeRio.Client;
using GalbeRio.Client.Models;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.FreshChat;

namespace GalbeRio.Helpers
{
	public static class UserDefaultsManager
	{
        /// <summary>
        /// Returned by Server when nothing is stored. ResetDefaults writes this same None value
        /// back.
        /// </summary>
        private static readonly ServerEnum serverDefault = ServerEnum.None;
        /// <summary>
        /// Each Key constant is the name under which a value is saved on the device. Changing a key
        /// string makes values saved under the old name unreachable, so the getter then returns its
        /// default.
        /// </summary>
        private const string ServerKey = "settings_server";

        /// <summary>
        /// Defaults to true, so a device with nothing stored reads as a first install until
        /// something sets IsFirstInstall to false.
        /// </summary>
        private static readonly bool IsFirstInstallDefault = true;
        private static readonly bool CanViewTimeSheetKeyDefault = false;
        private const string IsFirstInstallKey = "settings_isFirstIntall";
        private const string CanViewTimeSheetKey = "settings_CanViewTimeSheetKey";

        private const string AccessTokenKey = "settings_accessToken";
        private static readonly string AccessTokenKeyDefault = string.Empty;

        private const string CurrentUserEmployeeIdKey = "settings_userEmployeeId";
        private static readonly int CurrentUserEmployeeIdDefault = 0;

        private const string CurrentUserPersonIdKey = "settings_userPersonId";
        private static readonly int CurrentUserPersonIdDefault = 0;

        private const string CurrentUserCustomerAccountIdKey = "settings_userCustomerAccountId";
        /// <summary>
        /// Null rather than zero, so "no customer account" is kept apart from any stored id.
        /// IsCustomerAccount treats null and ids of zero or less alike as false.
        /// </summary>
        private static readonly int? CurrentUserCustomerAccountIdDefault = null;

        private const string UserRoleKey = "settings_userRole";
        private static readonly string UserRoleDefault = string.Empty;

        private const string UserEmailKey = "settings_userEmail";
        private static readonly string UserEmailDefault = string.Empty;

        private const string UserUserNameKey = "settings_userUserName";
        private static readonly string UserUserNameDefault = string.Empty;

        private const string IsSwitchedKey = "settings_isSwitched";
        private static readonly bool IsSwitchedDefault = false;

        private const string UserFullNameKey = "settings_userFullName";
        private static readonly string UserFullNameDefault = string.Empty;

        private const string CanViewScheduleKey = "settings_canViewSchedule";
        private static readonly bool CanViewScheduleDefault = false;

        private const string IsCompanyChatEnabledKey = "settigs_companyChatEnabled";
        private static readonly bool IsCompanyChatEnabledDefault = false;

        private const string IsLeaveEnabledKey = "settings_leaveEnabled";
        private static readonly bool IsLeaveEnabledDefault = false;

        private const string IsAvailabilityApprovalRequiredKey = "settings_availabilityApprovalRequired";
        private static readonly bool IsAvailabilityApprovalRequiredDefault = false;

        private const string IsShiftConfirmationEnabledKey = "settings_shiftConfirmationEnabled";
        private static readonly bool IsShiftConfirmationEnabledDefault = false;

        private const string IsShiftRejectionAllowedKey = "settings_shiftRejectionAllowed";
        private static readonly bool IsShiftRejectionAllowedDefault = false;

        private const string UserGenderKey = "settings_userGender";
        private static readonly string UserGenderDefault = string.Empty;

        private const string CurrentUserCompanyIdKey = "settings_userCompanyId";
        private static readonly int CurrentUserCompanyIdDefault = 0;

        private const string UserAccountsPersonIdsKey = "settings_useraccountspersonidskey";
        private static readonly string UserAccountsPersonIDsDefault = string.Empty;

        private const string UserEmploymentStatusKey = "settings_employmentStatus";
        /// <summary>
        /// An unset status reads as EmploymentStatus.Unknown. ResetDefaults does not touch this
        /// value.
        /// </summary>
        private static readonly EmploymentStatus UserEmploymentStatusKeyDefault = EmploymentStatus.Unknown;

        private const string PushNotifAuthorizationKey = "settings_notifAuthorizationKey";
        private static readonly string PushNotifAuthorizationDefault = string.Empty;

        private const string PushNotifHandleKey = "settings_notifHandle";
        private static readonly string PushNotifHandleDefault = string.Empty;

        private const string PushNotifPnsHandleKey = "settings_notifPnsHandle";
        private static readonly string PushNotifPnsHandleDefault = string.Empty;

        private const string PushNotifPlatformKey = "settings_notifPlatform";
        private static readonly string PushNotifPlatformDefault = string.Empty;

        private const string PushNotifHubTypeKey = "settings_notifHubType";
        private static readonly string PushNotifHubTypeDefault = string.Empty;

        private const string PushNotifEnabledKey = "settings_notifEnabled";
        private static readonly bool PushNotifEnabledDefault = false;

        private const string PushhNotificationEntryKey = "pushhNotificationEntry";
        /// <summary>
        /// A plain static field, not saved in settings, so it is 0 (Sunday) at every start until
        /// assigned. GetCompanyStartingDay maps 0 to 6 onto Sunday to Saturday, and any other
        /// number also gives Sunday.
        /// </summary>
        public static int CompanyStartOfWeek = 0;
        private const string WelfareCheckMessageKey = "welfareCheckMessageKey";
        private const string HasNewWelfareCheckKey = "hasNewWelfareCheck";
		private const string FreshChatUserKey = "FreshChatUserKey";
		private const string FreshChatConversationIDKey = "FreshChatConversationIDKey";
		private const string FreshChatAgentsIDKey = "FreshChatAgentsIDKey";

        /// <summary>
        /// Every property goes through this getter, which returns CrossSettings.Current on each
        /// access rather than holding its own copy.
        /// </summary>
        private static Plugin.Settings.Abstractions.ISettings AppSettings
        {
            get { return Plugin.Settings.CrossSettings.Current; }
        }
        /// <summary>
        /// ResetDefaults leaves this flag alone, so it keeps its value after a reset.
        /// </summary>
        public static bool CanViewTimeSheet
        {
            get { return AppSettings.GetValueOrDefault(CanViewTimeSheetKey, CanViewTimeSheetKeyDefault); }
            set { AppSettings.AddOrUpdateValue(CanViewTimeSheetKey, value); }

        }
        public static ServerEnum Server
        {
            // Stored as a ServerEnum. ResetDefaults sets it back to None.
            get { return AppSettings.GetValueOrDefault(ServerKey, serverDefault); }
            set { AppSettings.AddOrUpdateValue(ServerKey, value); }
        }

        public static string AccessToken
        {
            // An empty string, not null, is the "no token" value here, and ResetDefaults writes an
            // empty string.
            get { return AppSettings.GetValueOrDefault(AccessTokenKey, AccessTokenKeyDefault); }
            set { AppSettings.AddOrUpdateValue(AccessTokenKey, value); }
        }

        public static int CurrentUserEmployeeId
        {
            get { return AppSettings.GetValueOrDefault(CurrentUserEmployeeIdKey, CurrentUserEmployeeIdDefault); }
            set { AppSettings.AddOrUpdateValue(CurrentUserEmployeeIdKey, value); }
        }

        public static int CurrentUserPersonId
        {
            get { return AppSettings.GetValueOrDefault(CurrentUserPersonIdKey, CurrentUserPersonIdDefault); }
            set { AppSettings.AddOrUpdateValue(CurrentUserPersonIdKey, value); }
        }

        public static string CurrentUserRole
        {
            get { return AppSettings.GetValueOrDefault(UserRoleKey, UserRoleDefault); }
            set { AppSettings.AddOrUpdateValue(UserRoleKey, value); }
        }

        public static int? CurrentUserCustomerAccountId
        {
            // Null is a valid stored state. Callers that need a yes or no should use
            // IsCustomerAccount, which handles null.
            get { return AppSettings.GetValueOrDefault(CurrentUserCustomerAccountIdKey, CurrentUserCustomerAccountIdDefault); }
            set { AppSettings.AddOrUpdateValue(CurrentUserCustomerAccountIdKey, value); }
        }

        public static string CurrentUserEmail
        {
            // An unset email reads as an empty string, because the fallback used here,
            // UserRoleDefault, is also string.Empty.
            get { return AppSettings.GetValueOrDefault(UserEmailKey, UserRoleDefault); }
            set { AppSettings.AddOrUpdateValue(UserEmailKey, value); }
        }

        public static string CurrentUserName
        {
            get { return AppSettings.GetValueOrDefault(UserUserNameKey, UserUserNameDefault); }
            set { AppSettings.AddOrUpdateValue(UserUserNameKey, value); }
        }

        /// <summary>
        /// ResetDefaults does not clear this flag.
        /// </summary>
        public static bool IsSwitched
        {
            get { return AppSettings.GetValueOrDefault(IsSwitchedKey, IsSwitchedDefault); }
            set { AppSettings.AddOrUpdateValue(IsSwitchedKey, value); }
        }

        /// <summary>
        /// Not cleared by ResetDefaults, so a device that has set it to false keeps false after a
        /// reset.
        /// </summary>
        public static bool IsFirstInstall
        {
            get { return AppSettings.GetValueOrDefault(IsFirstInstallKey, IsFirstInstallDefault); }
            set { AppSettings.AddOrUpdateValue(IsFirstInstallKey, value); }
        }

        /// <summary>
        /// These five push notification strings and PushNotifEnabled are not touched by
        /// ResetDefaults, so they keep their values after a reset.
        /// </summary>
        public static string PushNotifAuthorization
        {
            get { return AppSettings.GetValueOrDefault(PushNotifAuthorizationKey, PushNotifAuthorizationDefault); }
            set { AppSettings.AddOrUpdateValue(PushNotifAuthorizationKey, value); }
        }

        public static string PushNotifHandle
        {
            get { return AppSettings.GetValueOrDefault(PushNotifHandleKey, PushNotifHandleDefault); }
            set { AppSettings.AddOrUpdateValue(PushNotifHandleKey, value); }
        }

        public static string PushNotifPnsHandle
        {
            get { return AppSettings.GetValueOrDefault(PushNotifPnsHandleKey, PushNotifPnsHandleDefault); }
            set { AppSettings.AddOrUpdateValue(PushNotifPnsHandleKey, value); }
        }

        public static string PushNotifPlatform
        {
            get { return AppSettings.GetValueOrDefault(PushNotifPlatformKey, PushNotifPlatformDefault); }
            set { AppSettings.AddOrUpdateValue(PushNotifPlatformKey, value); }
        }

        public static string PushNotifHubType
        {
            get { return AppSettings.GetValueOrDefault(PushNotifHubTypeKey, PushNotifHubTypeDefault); }
            set { AppSettings.AddOrUpdateValue(PushNotifHubTypeKey, value); }
        }

        public static bool PushNotifEnabled
        {
            get { return AppSettings.GetValueOrDefault(PushNotifEnabledKey, PushNotifEnabledDefault); }
            set { AppSettings.AddOrUpdateValue(PushNotifEnabledKey, value); }
        }

        public static bool IsSuperAdmin
        {
            // string.Equals here is an ordinal, case-sensitive comparison of the stored role with
            // the constant, so a role saved with different casing does not match.
            get { return CurrentUserRole.Equals(Constants.ROLE_SUPER_ADMIN_TYPE); }
        }
        public static bool IsAdmin
        {
            get { return CurrentUserRole.Equals(Constants.ROLE_ADMIN_TYPE); }
        }

        public static bool IsManager
        {
            get { return CurrentUserRole.Equals(Constants.ROLE_MANAGER_TYPE); }
        }

        /// <summary>
        /// Unlike IsAdminOrManager, IsSuperAdminOrAdmin further down leaves out the manager role.
        /// </summary>
        public static bool IsAdminOrManager
        {
            // True for any one of the three roles. Each check reads the role from the store again,
            // so one call can make up to three reads.
            get { return IsManager || IsAdmin || IsSuperAdmin; }
        }

        public static bool IsSuperAdminOrAdmin
        {
            get { return IsAdmin || IsSuperAdmin; }
        }

        public static bool IsCustomerAccount {
            get {
                // False for null and for ids of zero or less. For example, 12 gives true and 0
                // gives false. The id is read from the store twice, once for the null check and
                // once for the comparison.
                if (CurrentUserCustomerAccountId == null)
                    return false;
                else
                    return CurrentUserCustomerAccountId > 0 ? true : false;
            }
        }

        /// <summary>
        /// This flag and the other feature switches below default to false. ResetDefaults sets each
        /// of them back to false.
        /// </summary>
        public static bool CanViewSchedule
        {
            get { return AppSettings.GetValueOrDefault(CanViewScheduleKey, CanViewScheduleDefault); }
            set { AppSettings.AddOrUpdateValue(CanViewScheduleKey, value); }
        }

        public static bool IsCompanyChatEnabled
        {
            get { return AppSettings.GetValueOrDefault(IsCompanyChatEnabledKey, IsCompanyChatEnabledDefault); }
            set { AppSettings.AddOrUpdateValue(IsCompanyChatEnabledKey, value); }
        }

        public static bool IsLeaveEnabled
        {
            get { return AppSettings.GetValueOrDefault(IsLeaveEnabledKey, IsLeaveEnabledDefault); }
            set { AppSettings.AddOrUpdateValue(IsLeaveEnabledKey, value); }
        }

        public static bool IsAvailabilityApprovalRequired
        {
            get { return AppSettings.GetValueOrDefault(IsAvailabilityApprovalRequiredKey, IsAvailabilityApprovalRequiredDefault); }
            set { AppSettings.AddOrUpdateValue(IsAvailabilityApprovalRequiredKey, value); }
        }

        public static bool IsShiftConfirmationEnabled
        {
            get { return AppSettings.GetValueOrDefault(IsShiftConfirmationEnabledKey, IsShiftConfirmationEnabledDefault); }
            set { AppSettings.AddOrUpdateValue(IsShiftConfirmationEnabledKey, value); }
        }

        public static bool IsShiftRejectionAllowed
        {
            get { return AppSettings.GetValueOrDefault(IsShiftRejectionAllowedKey, IsShiftRejectionAllowedDefault); }
            set { AppSettings.AddOrUpdateValue(IsShiftRejectionAllowedKey, value); }
        }

        public static string CurrentUserFullName
        {
            get { return AppSettings.GetValueOrDefault(UserFullNameKey, UserFullNameDefault); }
            set { AppSettings.AddOrUpdateValue(UserFullNameKey, value); }
        }

        public static string CurrentUserGender
        {
            get { return AppSettings.GetValueOrDefault(UserGenderKey, UserGenderDefault); }
            set { AppSettings.AddOrUpdateValue(UserGenderKey, value); }
        }
       
        /// <summary>
        /// A stored 0 is the default and also the value ResetDefaults writes.
        /// </summary>
        public static int CurrentUserCompanyId
        {
            get { return AppSettings.GetValueOrDefault(CurrentUserCompanyIdKey, CurrentUserCompanyIdDefault); }
            set { AppSettings.AddOrUpdateValue(CurrentUserCompanyIdKey, value); }
        }

        /// <summary>
        /// Kept as a single string with no parsing here. ResetDefaults empties it.
        /// </summary>
        public static string UserPersonIds
        {
            get { return AppSettings.GetValueOrDefault(UserAccountsPersonIdsKey, UserAccountsPersonIDsDefault); }
            set { AppSettings.AddOrUpdateValue(UserAccountsPersonIdsKey, value); }
        }

        /// <summary>
        /// Unlike the other keys and defaults, these two are public. IsOnMainPage is not cleared by
        /// ResetDefaults.
        /// </summary>
        public const string IsOnMainPageKey = "settings_isOnMainPage";
        public static readonly bool IsOnMainPageDefault = false;
        public static bool IsOnMainPage
        {
            get { return AppSettings.GetValueOrDefault(IsOnMainPageKey, IsOnMainPageDefault); }
            set { AppSettings.AddOrUpdateValue(IsOnMainPageKey, value); }
        }

        /// <summary>
        /// Writes each user-specific value back to its default one property at a time, so each line
        /// is a separate store write. It also clears the nested incident, advance server, device
        /// session and employee configuration values. It leaves these unchanged: IsFirstInstall,
        /// IsSwitched, CanViewTimeSheet, IsOnMainPage, the push notification values, the welfare
        /// check values, FreshChatAgents, CurrentEmploymentStatus and CompanyStartOfWeek.
        /// </summary>
        public static void ResetDefaults()
        {
            AccessToken = string.Empty;
            CurrentUserRole = string.Empty;
            CurrentUserEmail = string.Empty;
            CurrentUserFullName = string.Empty;

            CanViewSchedule = false;
            IsCompanyChatEnabled = false;
            IsLeaveEnabled = false;
            IsAvailabilityApprovalRequired = false;
            IsShiftConfirmationEnabled = false;
            IsShiftRejectionAllowed = false;

            CurrentUserGender = string.Empty;
            CurrentUserEmployeeId = 0;
            CurrentUserPersonId = 0;
            CurrentUserCompanyId = 0;
            // Writes null rather than 0, matching the default, so IsCustomerAccount reads false
            // through its null branch.
            CurrentUserCustomerAccountId = null;
            CurrentUserName = string.Empty;
            UserPersonIds = string.Empty;

            Server = ServerEnum.None;
            IncidentReport.DigitalOccurenceTemplateId = 0;
            // Setting null serializes to the JSON text null, which the getter turns back into
            // null.
            AdvanceServer.AdvancedServerAuthentication = null;
            // With the id null, HasDeviceSession returns false afterwards.
            DeviceSession.Id = null;
            DeviceSession.IsDeviceSessionRequestBusy = false;
            EmployeeConfiguration.CanClockInOrOutStaff = false;
            EmployeeConfiguration.AllowAccessPatrolSites = false;
        }

        public static string WelfareCheckMessage
        {
            // The fallback is an inline empty string rather than a named default field.
            get { return AppSettings.GetValueOrDefault(WelfareCheckMessageKey, ""); }
            set { AppSettings.AddOrUpdateValue(WelfareCheckMessageKey, value); }
        }

        public static bool HasNewWelfareCheck
        {
            get { return AppSettings.GetValueOrDefault(HasNewWelfareCheckKey, false); }
            set { AppSettings.AddOrUpdateValue(HasNewWelfareCheckKey, value); }
        }

        public static FreshChatAgent FreshChatAgents
        {
            // Stored as JSON text. Every get deserializes a new object, so changes made to the
            // returned object are not saved unless it is assigned back through the setter.
            get { return JsonConvert.DeserializeObject<FreshChatAgent>(AppSettings.GetValueOrDefault(FreshChatAgentsIDKey, "")) ?? null; }
            set
            {
                string m = JsonConvert.SerializeObject(value);
                AppSettings.AddOrUpdateValue(FreshChatAgentsIDKey, m);
            }
        }

        public static bool IsBypassAccount()
        {
            // True only when the lowercased email contains both fixed substrings. An empty or
            // unset email gives false. The email is read from the store twice.
            return CurrentUserEmail.ToLower().Contains("supportbypass") && CurrentUserEmail.ToLower().Contains("@welrivex");
        }

        public static EmploymentStatus CurrentEmploymentStatus
        {
            get { return AppSettings.GetValueOrDefault(UserEmploymentStatusKey, UserEmploymentStatusKeyDefault); }
            set { AppSettings.AddOrUpdateValue(UserEmploymentStatusKey, value); }
        }

        /// <summary>
        /// The nested classes share the outer AppSettings store and its flat key space, so their
        /// keys must not repeat any key used elsewhere in this class.
        /// </summary>
        public static class IncidentReport
        {
            private const string DigitalOccurenceTemplateIdKey = "settings_DigitalOccurenceTemplateId";
            private static readonly int DigitalOccurenceTemplateIdDefault = 0;

            public static int DigitalOccurenceTemplateId
            {
                get { return AppSettings.GetValueOrDefault(DigitalOccurenceTemplateIdKey, DigitalOccurenceTemplateIdDefault); }
                set { AppSettings.AddOrUpdateValue(DigitalOccurenceTemplateIdKey, value); }
            }
        }

		public static class EmployeeConfiguration
		{
			private const string CanClockInOrOutStaffKey = "settings_canClockInOrOutStaff";
			/// <summary>
			/// An uninitialized static readonly bool is false, so both of these permissions default
			/// to false. ResetDefaults also writes false to both.
			/// </summary>
			private static readonly bool CanClockInOrOutStaffDefault;

			private const string AllowAccessPatrolSitesKey = "settings_allowAccessPatrolSites";
			private static readonly bool AllowAccessPatrolSitesDefault;

			public static bool CanClockInOrOutStaff
			{
				get { return AppSettings.GetValueOrDefault(CanClockInOrOutStaffKey, CanClockInOrOutStaffDefault); }
				set { AppSettings.AddOrUpdateValue(CanClockInOrOutStaffKey, value); }
			}

			public static bool AllowAccessPatrolSites
			{
				get { return AppSettings.GetValueOrDefault(AllowAccessPatrolSitesKey, AllowAccessPatrolSitesDefault); }
				set { AppSettings.AddOrUpdateValue(AllowAccessPatrolSitesKey, value); }
			}
		}

        public static class AdvanceServer
        {
            private const string AdvancedServerAuthenticationKey = "AdvancedServerAuthentication_accessToken";
            /// <summary>
            /// Held as JSON text under its own key. When nothing is stored, the getter deserializes
            /// the empty-string fallback. Like FreshChatAgents, each read returns a newly built
            /// object.
            /// </summary>
            public static AdvanceAuthorization AdvancedServerAuthentication
            {
                get { return JsonConvert.DeserializeObject<AdvanceAuthorization>(AppSettings.GetValueOrDefault(AdvancedServerAuthenticationKey, string.Empty)); }
                set { AppSettings.AddOrUpdateValue(AdvancedServerAuthenticationKey, JsonConvert.SerializeObject(value)); }
            }
        }

        public static class DeviceSession
        {
            public const string DeviseSessionIdKey = "settings_deviceSessionIdKey";
            /// <summary>
            /// Null means no session id has been saved. ResetDefaults writes null back.
            /// </summary>
            public static readonly int? DeviceSessionIdDefault = null;

            private const string IsDeviceSessionRequestBusyKey = "settings_isDeviceSessionRequestBusy";
            private static readonly bool IsDeviceSessionRequestBusyDefault = false;

            public static int? Id
            {
                get { return AppSettings.GetValueOrDefault(DeviseSessionIdKey, DeviceSessionIdDefault); }
                set { AppSettings.AddOrUpdateValue(DeviseSessionIdKey, value); }
            }

            /// <summary>
            /// Saved like the other settings, so the value outlives the process until it is set
            /// again or ResetDefaults writes false.
            /// </summary>
            public static bool IsDeviceSessionRequestBusy
            {
                get { return AppSettings.GetValueOrDefault(IsDeviceSessionRequestBusyKey, IsDeviceSessionRequestBusyDefault); }
                set { AppSettings.AddOrUpdateValue(IsDeviceSessionRequestBusyKey, value); }
            }

            public static bool HasDeviceSession()
            {

                // Null gives false, zero or a negative id gives false, and 57 gives true. Id is
                // read from the store twice, once for each check.
                if (Id == null)
                    return false;
                else
                    return Id > 0 ? true : false;
            }
        }
    }
}
