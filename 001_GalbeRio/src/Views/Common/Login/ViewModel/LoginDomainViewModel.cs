using System;
using System.Linq;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Essentials;
using GalbeRio.Client;
using GalbeRio.Common;
using GalbeRio.Client.Helpers;
using GalbeRio.Helpers;
using GalbeRio.Common.Models;
using GalbeRio.Views.Common.OnboardProcess;
using GalbeRio.Common.DependencyService;
using GalbeRio.Views.Common.Login.ViewModel;
using GalbeRio.Views.Common.Menu;
using GalbeRio.Views.Common.ForceUpdate;
using Microsoft.AppCenter.Analytics;

namespace GalbeRio.Views.Common.Login.ViewModel
{
    /// <summary>
    /// L o g i n   d o m a i n   view model class.
    /// </summary>
    public class LoginDomainViewModel : BaseLoginViewModel
    {
        /// <summary>
        /// The CALLBA c k_ SCHEME that will be used when trying to do sso authentication and 
        /// original app will be resumed by server
        /// </summary>
        private const string CALLBACK_SCHEME = "guardhouseapp:/";

        #region Properties
        /// <summary>
        /// The domain.
        /// </summary>
        string _domain;
        /// <summary>
        /// Gets or sets the Domain.
        /// </summary>
        /// <value>The domain.</value>
        public string Domain
        {
            get
            {
                return _domain;
            }
            set
            {
                _domain = value;
                OnPropertyChanged("Domain");
            }
        }
        /// <summary>
        /// The email.
        /// </summary>
        string _email;
        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="LoginDomainViewModel"/> class.
        /// </summary>
        /// <param name="authenticationService">Authentication service.</param>
        /// <param name="applicationVersionService">Application version service.</param>
        /// <param name="employeeService">Employee service.</param>
        /// <param name="backgroundTasks">Background tasks.</param>
        /// <param name="dialogService">Dialog service.</param>
        public LoginDomainViewModel( AuthenticationService authenticationService,
                                     IApplicationVersionService applicationVersionService,
                                     Client.Interfaces.IEmployeeService employeeService,
                                     IBackgroundTasks backgroundTasks,
                                     IDialogService dialogService)
            : base(authenticationService, applicationVersionService, employeeService, backgroundTasks, dialogService)
        {
        }

        #region Command
        /// <summary>
        /// Gets the single sign on login command.
        /// </summary>
        /// <value>The command.</value>
        public ICommand SSOLoginCommand
        {
            get
            {
                return new Command(async () =>
                {
                    Analytics.TrackEvent("SSO-Login-Command");
                    // A blank or whitespace-only domain is rejected before IsBusy is set and
                    // before any server is contacted.
                    if (string.IsNullOrEmpty(_domain) || string.IsNullOrWhiteSpace(_domain))
                    {
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_LOGIN_DOMAIN_REQUIRED_ERROR_MESSAGE);
                        return;
                    }

                    IsBusy = true;
                    // Clearing the previous attempt's authentication and email keeps their values
                    // from carrying into this one.
                    _authentication = null;
                    _email = string.Empty;
                    try
                    {
                        // This call also switches the stored server to whichever one answered, so
                        // it must finish before the token is used.
                        string strSingleSignOnURL = await GetSingleSignOnUrl();
                        if (string.IsNullOrEmpty(strSingleSignOnURL))
                        {
                            await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_LOGIN_INVALID_DOMAIN_ERROR_MESSAGE);
                            return;
                        }
                        // The Uri constructor needs an absolute URI. A relative string that passed
                        // CheckURLValid throws here and is handled by the general catch.
                        Uri url = new Uri(strSingleSignOnURL);
                        Uri callbackUri = new Uri(CALLBACK_SCHEME);

                        // An ephemeral session stops the sign-on page from reusing an earlier
                        // browser login. If the user cancels, TaskCanceledException is raised and
                        // ignored below.
                        WebAuthenticatorResult authResult = await WebAuthenticator.AuthenticateAsync(
                        new WebAuthenticatorOptions
                        {
                            Url = url,
                            CallbackUrl = callbackUri, // guardhouseapp:/
                            PrefersEphemeralWebBrowserSession = true
                        });
                        var token = authResult.AccessToken;
                        // Each key read throws if the callback omits that property, and this
                        // happens before the token check. That failure shows the generic alert.
                        var role = authResult.Properties["role"];
                        _email = authResult.Properties["email"];
                        var username = authResult.Properties["username"];
                        var personId = authResult.Properties["personid"];
                        var accessToken = authResult.Properties["accessToken"];
                        var refreshToken = authResult.Properties["refreshToken"];
                        var accessTokenExpirationDateTimeFormatted = authResult.Properties["accessTokenExpirationDateTimeFormatted"];
                        // An empty token ends the attempt with no alert, and the finally block
                        // still clears IsBusy.
                        if (string.IsNullOrEmpty(token))
                        {
                            return;
                        }
                        _authentication = new AuthenticationModel
                            {
                                Access_Token = token,
                                PersonId = personId,
                                Role = role,
                                Username = username,
                                AccessToken = accessToken,
                                RefreshToken = refreshToken,
                                AccessTokenExpirationDateTimeFormatted = accessTokenExpirationDateTimeFormatted
                            };
                        // This method catches and reports its own failures, so none of them reach
                        // the handlers below.
                        await RequestLoginWithExistingAccessToken();
                    }
                    catch (GalbeRio.Common.Models.CommonRequest.NoInternetException)
                    {
                        await _dialogService.ShowNoInternetExceptionAlertView();
                        return;
                    }
                    catch (TaskCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine($"LoginDomainViewModel.SSOLoginCommand : {ex.Message}");
                        await _dialogService.ShowFailedDisplayAlertView();
                        return;
                    }
                    finally
                    {
                        // This also runs for the early returns inside try, so IsBusy is only
                        // cleared after a one-second delay.
                        await Task.Delay(1000);
                        IsBusy = false;
                    }
                });
            }
        }

        /// <summary>
        /// Gets the single sign on URL.
        /// </summary>
        public async Task<string> GetSingleSignOnUrl()
        {
            // Au is tried first and Uk second. An exception during the Au attempt skips Uk
            // entirely and returns an empty string.
            try
            {
                //Set to Au
                UserDefaultsManager.Server = ServerEnum.Au;
                AppSettingsManager.Instance.SetServer(UserDefaultsManager.Server);
                string result = await _authenticationService.GetSingleSignOnUrl(Domain);
                if (!string.IsNullOrEmpty(result))
                {
                    if (CheckURLValid(result))
                    {
                        return result;
                    }
                }

                //Try Uk
                //Set to Uk
                UserDefaultsManager.Server = ServerEnum.Uk;
                // This is reached when Au gave an empty or malformed URL, and the same domain is
                // then tried against Uk.
                AppSettingsManager.Instance.SetServer(UserDefaultsManager.Server);
                result = await _authenticationService.GetSingleSignOnUrl(Domain);
                if (!string.IsNullOrEmpty(result))
                {
                    if (CheckURLValid(result))
                    {
                        return result;
                    }
                }
                // Neither server produced a usable URL and the stored server is left as Uk. The
                // caller treats an empty result as an invalid domain.
                return string.Empty;
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"GetSingleSignOnUrl : {ex.Message}");
                return string.Empty;
            }
        }

        /// <summary>
        /// Check if URL is valid or not
        /// </summary>
        /// <returns><c>true</c>, if UR l_ valid was checked, <c>false</c> otherwise.</returns>
        /// <param name="strURL">String UR.</param>
        private bool CheckURLValid(string strURL)
        {
            // RelativeOrAbsolute means relative strings pass this check too.
            return Uri.IsWellFormedUriString(strURL, UriKind.RelativeOrAbsolute);
        }
        #endregion
    }
}
