/*
 * Shared sign-in flow for the login view models. RequestLoginWithExistingAccessToken stores the
 * token held in _authentication. It then checks for a forced update and loads the employee's
 * account, company list, company config, employee config, device session and active employees, in
 * that order. Each stage sets LoginRequestType first, so the bound LoadingMessage names the
 * current step. Results go into UserDefaultsManager and CachedData, and later stages read values
 * that earlier stages wrote. A failed stage shows an alert and stops the flow. Only full success
 * replaces Application.Current.MainPage.
 */
using System;
using System.Threading.Tasks;
using GalbeRio.Client;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Helpers;
using GalbeRio.Common.Interfaces;
using GalbeRio.Common.Models;
using GalbeRio.CustomNavigationService;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;
using GalbeRio.Views.Common.FreshChat;
using GalbeRio.Views.Common.Login.View;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter;
using GalbeRio.CustomControls.Control;
using Microsoft.AppCenter.Crashes;
using System.Linq;
using GalbeRio.Client.Helpers;
using GalbeRio.Views.Common.ForceUpdate;
using GalbeRio.Views.Common.Menu;
using GalbeRio.Views.Common.OnboardProcess;

namespace GalbeRio.Views.Common.Login.ViewModel
{
    public class BaseLoginViewModel : BaseViewModel
    {
        protected readonly AuthenticationService _authenticationService;
        protected readonly IDialogService _dialogService;
        protected readonly IApplicationVersionService _applicationVersionService;
        protected readonly IEmployeeService _employeeService;
        protected readonly IBackgroundTasks _backgroundTasks;

        /// <summary>
        /// Supplies the token, username and PersonId for RequestLoginWithExistingAccessToken. It
        /// isn't assigned in this class, so it must hold a numeric PersonId before that method
        /// runs, or the parse below throws.
        /// </summary>
        protected AuthenticationModel _authentication;

        /// <summary>
        /// Maps the current login stage to its progress text. Stages with no case, such as Generic
        /// and GetDeviceSession, fall through to the generic loading message.
        /// </summary>
        public override string LoadingMessage
        {
            get
            {
                switch (LoginRequestType)
                {
                    case LoginRequestType.GetAccessToken:
                        return Constants.LOGIN_GET_ACCESS_TOKEN_MESSAGE;
                    case LoginRequestType.GetUserInformation:
                        return Constants.LOGIN_GET_USER_INFORMATION_MESSAGE;
                    case LoginRequestType.GetUserAccounts:
                        return Constants.LOGIN_GET_USER_ACCOUNTS_MESSAGE;
                    case LoginRequestType.GetCompanyConfig:
                        return Constants.LOGIN_GET_COMPANY_CONFIGURATIONS_MESSAGE;
                    case LoginRequestType.GetVersionUpdate:
                        return Constants.LOGIN_GET_VERSION_UPDATE_MESSAGE;
                    case LoginRequestType.GetActiveEmployees:
                        return Constants.LOGIN_GET_ACTIVE_EMPLOYEES_MESSAGE;
                    case LoginRequestType.GetEmployeeConfig:
                        return Constants.LOGIN_GET_EMPLOYEE_CONFIG_MESSAGE;
                    case LoginRequestType.SwitchCompany:
                        return Constants.LOGIN_SWITCH_COMPANY_MESSAGE;
                    default:
                        return Constants.LOADING_GENERIC_MESSAGE;
                }
            }
        }
        /// <summary>
        /// Starts at Generic, so the loading text is the generic message until a login stage
        /// begins.
        /// </summary>
        private LoginRequestType _loginRequestType = LoginRequestType.Generic;
        public LoginRequestType LoginRequestType
        {
            get
            {
                return _loginRequestType;
            }
            set
            {
                _loginRequestType = value;
                OnPropertyChanged(nameof(LoginRequestType));
                // LoadingMessage has no setter of its own, so it is raised here by hand. Without
                // this, the bound progress text would stay on the previous stage.
                OnPropertyChanged(nameof(LoadingMessage));
            }
        }

        public BaseLoginViewModel(
            AuthenticationService authenticationService,
            IApplicationVersionService applicationVersionService,
            IEmployeeService employeeService,
            IBackgroundTasks backgroundTasks,
            IDialogService dialogService)
        {
            _authenticationService = authenticationService;
            _applicationVersionService = applicationVersionService;
            _employeeService = employeeService;
            _backgroundTasks = backgroundTasks;
            _dialogService = dialogService;
        }

        /// <summary>
        /// Returns true only when the server reports a strictly newer version. Any failure,
        /// including an empty or malformed version string, counts as no update, so a failed check
        /// never forces the update page.
        /// </summary>
        protected async Task<bool> HasVersionUpdate()
        {
            try
            {
                // Strips quotes before parsing, e.g. "\"2.1.0\"" becomes 2.1.0; compared with an
                // app version of 2.0.5, CompareTo gives a positive result, so this returns true.
                // An empty string makes the Version constructor throw, and the catch turns that
                // into false.
                App.ServerApplicationVersion = new Version((await GetLatestApplicationVersion()).Replace("\"", ""));

                return App.ServerApplicationVersion.CompareTo(App.ApplicationVersion) > 0;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Setting the stage here means the version-check text shows whether this is called from
        /// HasVersionUpdate or on its own. A failed request yields an empty string instead of an
        /// exception.
        /// </summary>
        protected async Task<string> GetLatestApplicationVersion()
        {
            LoginRequestType = LoginRequestType.GetVersionUpdate;
            try
            {
                string version = await _applicationVersionService.GetLatestApplicationVersion();
                return version;
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Requests the login. isNewUser false keeps the cached incident reports, for a sign-in
        /// that carries on the stored session.
        /// </summary>
        public async Task RequestLoginWithExistingAccessToken(bool isNewUser = true)
        {
            try
            {
                //Token will be set on the user defaults manager too
                AdvanceAuthenticationUtility.SetUserDefaultsToken(_authentication);
                LoginRequestType = LoginRequestType.GetVersionUpdate;
                // When the server has a newer version, the app is switched to ForceUpdatePage and
                // the method returns before any user data is loaded or stored.
                if (await HasVersionUpdate())
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage = new ForceUpdatePage();
                    });
                    return;
                }

                // Call api get user info and save info to UserDefault
                LoginRequestType = LoginRequestType.GetUserInformation;
                // A PersonId that isn't numeric throws here and lands in the general catch, which
                // logs the crash and shows the generic failure alert.
                int personId = int.Parse(_authentication.PersonId);
                EmployeeModel model = await _employeeService.GetEmployeeAccountInfo(personId);
                // A PersonID of 0 is treated the same as no response: the user sees the
                // account-details error and sign-in stops.
                if (model == null || model.PersonID == 0)
                {
                    await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_LOGIN_ACCOUNT_DETAILS_ERROR_MESSAGE);
                    return;
                }

                // Must run before GetCompanyConfig below, which reads the CurrentUserEmployeeId
                // and CurrentUserCompanyId that this call stores.
                SetUserDefaults(_authentication, model, isNewUser);

                //Save Account User list for Switch Company
                LoginRequestType = LoginRequestType.GetUserAccounts;
                var userAccountList = await _authenticationService.GetUserAccounts(personId);
                if (userAccountList == null)
                {
                    await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_LOGIN_ACCOUNT_DETAILS_ERROR_MESSAGE);
                    return;
                }
                // A false result from caching the accounts stops the login with the same
                // account-details error as a null list.
                if (await CachedData.Instance.SetEmployeeUserAccounts(userAccountList) == false)
                {
                    await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_LOGIN_ACCOUNT_DETAILS_ERROR_MESSAGE);
                    return;
                }
                //Save PersonId list able to access (company list)
                var userPersonIdList = CachedData.Instance.EmployeeUserAccounts.Select(e => e.PersonId).ToList();
                // Stores the person IDs as one comma-separated string, e.g. accounts with
                // PersonIds 12 and 34 give "12,34".
                UserDefaultsManager.UserPersonIds = string.Join(",", userPersonIdList);

                //Get Company Config for Employee (New)
                LoginRequestType = LoginRequestType.GetCompanyConfig;
                // Only a null config stops the login. The employee config, device session and
                // active-employee steps that follow aren't checked for a result.
                var companyConfigModel = await _backgroundTasks.GetCompanyConfig(UserDefaultsManager.CurrentUserEmployeeId, UserDefaultsManager.CurrentUserCompanyId);
                if (companyConfigModel == null)
                {
                    await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_LOGIN_COMPANY_CONFIGURATIONS_ERROR_MESSAGE);
                    return;
                }

                //Get Employee Config for Employee (New)
                LoginRequestType = LoginRequestType.GetEmployeeConfig;
                await _backgroundTasks.GetEmployeeConfig();

                // Create Device Session
                LoginRequestType = LoginRequestType.GetDeviceSession;
                // LoadingMessage has no case for GetDeviceSession, so the generic loading text
                // shows during this step.
                var deviceSessionManager = new DeviceSessionManager(DependencyService.Get<Client.Interfaces.IDeviceSessionService>());
                await deviceSessionManager.CreateOrUpdateAndSaveDeviceSession();

                //Get Active Employees
                LoginRequestType = LoginRequestType.GetActiveEmployees;
                await _backgroundTasks.RetrieveActiveEmployees();

                //Tasks that are not required for the login to succeed
                Task.Run(() =>
                {
                    // This block runs on a pool thread and the Task.Run isn't awaited, so the page
                    // switch below doesn't wait for it, and anything thrown inside never reaches
                    // this method's catch blocks.
                    _backgroundTasks.GetTimesheetEntryTypes();
                    _backgroundTasks.GetLeaveTypes();
                    _backgroundTasks.SaveUserNotificationRegistration();
                });

                // Changing MainPage is posted to the UI thread because the preceding awaits may
                // resume elsewhere.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (UserDefaultsManager.IsFirstInstall)
                    {
                        Application.Current.MainPage = new PermissionPrimingPage();
                        // The flag is cleared after the first successful login, so later logins go
                        // straight to RootPage.
                        UserDefaultsManager.IsFirstInstall = false;
                    }
                    else
                    {
                        Application.Current.MainPage = new RootPage();
                    }
                });
            }
            catch (Client.BaseHttpClient.APIVersion1.ApiValidationException ex)
            {
                string message;

                // Only AccountNotFound is shown to the user as incorrect credentials; every other
                // validation code gets the generic message.
                if (ex.ErrorCode == GalbeRio.Common.Models.CommonRequest.ErrorCode.AccountNotFound)
                {
                    message = Constants.ALERTVIEW_LOGIN_INCORRECT_CREDENTIALS_MESSAGE;
                }
                else
                {
                    message = Constants.ALERTVIEW_FAILED_MESSAGE;
                }

                await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, message, Constants.ALERTVIEW_OK);
            }
            catch (GalbeRio.Common.Models.CommonRequest.NoInternetException)
            {
                // A lost connection at any stage gets its own message and isn't reported to crash
                // tracking.
                await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE, Constants.ALERTVIEW_OK);
            }
            catch (Exception ex)
            {
                // GetType() gives the runtime type, so a LoginViewModel caller is logged as
                // "LoginViewModel.RequestLogin".
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string> {
                    { Constants.ANALYTICS_METHOD_KEY, $"{GetType().Name}.RequestLogin" }
                });

                await _dialogService.ShowFailedDisplayAlertView();
            }
        }

        /// <summary>
        /// Stores the role with spaces removed, e.g. "A B" becomes "AB", and clears the switched
        /// flag. It sets the App Center user ID to the username, then copies the employee fields
        /// through the other overload.
        /// </summary>
        protected void SetUserDefaults(AuthenticationModel model, EmployeeModel employeeAccountInfo, bool isNewUser)
        {
            UserDefaultsManager.CurrentUserRole = employeeAccountInfo.RoleType.Replace(" ", string.Empty);
            UserDefaultsManager.IsSwitched = false;
            AppCenter.SetUserId(model.Username);
            SetUserDefaults(employeeAccountInfo);

            if (isNewUser)
            {
                // Cached incident reports are cleared only for a new user. The clearing runs in
                // the background unawaited, so sign-in goes on while it runs.
                Task.Run(async () =>
                {
                    await CachedData.Instance.CachedIncidentReport.RemoveAll();
                    return;
                });
            }
        }

        /// <summary>
        /// Resets the cached data first, so nothing cached for a previous user survives. It then
        /// stores the new employee and copies their identity fields into UserDefaultsManager.
        /// </summary>
        protected void SetUserDefaults(EmployeeModel employeeAccountInfo)
        {
            CachedData.Instance.Reset();

            CachedData.Instance.CurrentEmployee = employeeAccountInfo;
                
            UserDefaultsManager.CurrentUserFullName = employeeAccountInfo.FullName;
            UserDefaultsManager.CurrentUserGender = employeeAccountInfo.Gender;
            // True if either the employee's own flag or the stored admin flag is set.
            UserDefaultsManager.CanViewSchedule = employeeAccountInfo.CanViewSchedule || UserDefaultsManager.IsAdmin;

            UserDefaultsManager.CurrentUserEmployeeId = employeeAccountInfo.EmployeeID;
            UserDefaultsManager.CurrentUserPersonId = employeeAccountInfo.PersonID;
            UserDefaultsManager.CurrentUserCustomerAccountId = employeeAccountInfo.CustomerAccountID;
            UserDefaultsManager.CurrentUserCompanyId = employeeAccountInfo.CompanyID;
            UserDefaultsManager.CurrentUserRole = employeeAccountInfo.RoleType.Replace(" ", string.Empty);
            // A missing employment status is stored as 0.
            UserDefaultsManager.CurrentEmploymentStatus = employeeAccountInfo.EmploymentStatus ?? 0;
        }
    }
}
