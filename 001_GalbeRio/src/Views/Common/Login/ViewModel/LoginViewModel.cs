using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using GalbeRio.Client;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;

namespace GalbeRio.Views.Common.Login.ViewModel
{
    /// <summary>
    /// Signs in with e-mail and password: finds the server of the account, trades the credentials
    /// for an access token, then loads the account like every other sign-in. A token still stored
    /// from a company switch or an expired device session carries the sign-in on without the form.
    /// </summary>
    public class LoginViewModel : BaseLoginViewModel
    {
        #region Properties
        /// <summary>
        /// The email.
        /// </summary>
        string _email;
        /// <summary>
        /// Gets or sets the Email.
        /// </summary>
        /// <value>The e-mail address the user signs in with.</value>
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                _email = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The password.
        /// </summary>
        string _password;
        /// <summary>
        /// Gets or sets the Password.
        /// </summary>
        /// <value>The password.</value>
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
                OnPropertyChanged();
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginViewModel"/> class. Signing out clears
        /// the stored token, so only a switch or a device-session refresh goes on by itself.
        /// </summary>
        /// <param name="dialogService">Dialog service.</param>
        /// <param name="authenticationService">Authentication service.</param>
        /// <param name="employeeService">Employee service.</param>
        /// <param name="backgroundTasks">Background tasks.</param>
        /// <param name="applicationVersionService">Application version service.</param>
        public LoginViewModel(IDialogService dialogService,
                              AuthenticationService authenticationService,
                              IEmployeeService employeeService,
                              IBackgroundTasks backgroundTasks,
                              IApplicationVersionService applicationVersionService)
            : base(authenticationService, applicationVersionService, employeeService, backgroundTasks, dialogService)
        {
            if (!string.IsNullOrEmpty(UserDefaultsManager.AccessToken) && UserDefaultsManager.CurrentUserPersonId > 0)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await RequestLoginWithStoredAccessToken();
                });
            }
        }

        #region Command
        /// <summary>
        /// Gets the login command. An empty e-mail or password is refused before any server is
        /// contacted.
        /// </summary>
        /// <value>The command.</value>
        public ICommand LoginCommand
        {
            get
            {
                return new Command(async () =>
                {
                    Analytics.TrackEvent("Login-Command");
                    if (string.IsNullOrWhiteSpace(_email) || string.IsNullOrEmpty(_password))
                    {
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_LOGIN_REQUIRED_FIELDS_MESSAGE);
                        return;
                    }

                    IsBusy = true;
                    _authentication = null;
                    try
                    {
                        string email = _email.Trim();

                        // The token and every later request go to the server the account lives on.
                        LoginRequestType = LoginRequestType.GetIdentity;
                        UserDefaultsManager.Server = await new AccountIdentityManager(_authenticationService).GetUserServer(email);
                        AppSettingsManager.Instance.SetServer(UserDefaultsManager.Server);

                        LoginRequestType = LoginRequestType.GetAccessToken;
                        AuthenticationModel authentication = await _authenticationService.GetAccessToken(email, _password);
                        if (authentication == null || string.IsNullOrEmpty(authentication.Access_Token))
                        {
                            await _dialogService.ShowFailedDisplayAlertView(string.IsNullOrEmpty(authentication?.Status) ? Constants.ALERTVIEW_LOGIN_INCORRECT_CREDENTIALS_MESSAGE : authentication.Status);
                            return;
                        }

                        _authentication = authentication;
                        // This method catches and reports its own failures.
                        await RequestLoginWithExistingAccessToken();
                    }
                    catch (Client.BaseHttpClient.APIVersion1.ApiValidationException ex)
                    {
                        // A wrong user name or password comes back from the token request as a
                        // validation error, whose message is the server's.
                        await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, ex.Message, Constants.ALERTVIEW_OK);
                    }
                    catch (GalbeRio.Common.Models.CommonRequest.NoInternetException)
                    {
                        await _dialogService.ShowNoInternetExceptionAlertView();
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex, new Dictionary<string, string> {
                            { Constants.ANALYTICS_METHOD_KEY, "LoginViewModel.LoginCommand" }
                        });

                        await _dialogService.ShowFailedDisplayAlertView();
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                });
            }
        }
        #endregion

        /// <summary>
        /// Signs in again with the stored token, on the stored server, keeping the cached incident
        /// reports.
        /// </summary>
        async Task RequestLoginWithStoredAccessToken()
        {
            IsBusy = true;
            try
            {
                AppSettingsManager.Instance.SetServer(UserDefaultsManager.Server);

                var advanceAuthorization = UserDefaultsManager.AdvanceServer.AdvancedServerAuthentication;
                _authentication = new AuthenticationModel
                {
                    Access_Token = UserDefaultsManager.AccessToken,
                    Username = UserDefaultsManager.CurrentUserName,
                    PersonId = UserDefaultsManager.CurrentUserPersonId.ToString(),
                    AccessToken = advanceAuthorization?.AccessToken,
                    AccessTokenExpirationDateTimeFormatted = advanceAuthorization?.AccessTokenExpirationDateTimeFormatted,
                    RefreshToken = advanceAuthorization?.RefreshToken
                };

                await RequestLoginWithExistingAccessToken(false);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
