/*
 * Switches the signed-in user to another company account. SwitchCompanyAsync points the app at the
 * stored server and requests a bypass login for the chosen user. On success it clears cached
 * incident reports, stores the new person ID, App Center user and token, resets the chat details,
 * and rebuilds the app around a fresh LoginPage. On failure it shows an alert and, except when
 * there is no connection, closes the modal it runs in. IsBusy stays true for the whole attempt.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Client;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Interfaces;
using GalbeRio.CustomControls.Control;
using GalbeRio.CustomNavigationService;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using Xamarin.Forms;
using GalbeRio.Client.Helpers;
using GalbeRio.Views.Common.FreshChat;
using GalbeRio.Views.Common.Login.View;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;

namespace GalbeRio.Views.Common.Login.ViewModel
{
    public class SwitchCompanyViewModel : BaseLoginViewModel
    {
        private readonly INavigationService _navigationService;
        public SwitchCompanyViewModel(
            AuthenticationService authenticationService,
            IApplicationVersionService applicationVersionService,
            IEmployeeService employeeService,
            IBackgroundTasks backgroundTasks,
            IDialogService dialogService,
            INavigationService navigationService)
            : base(authenticationService, applicationVersionService, employeeService, backgroundTasks, dialogService)
        {
            _navigationService = navigationService;
        }
        public async Task SwitchCompanyAsync(int userId)
        {
            try
            {
                IsBusy = true;
                // Re-applies the stored server before the request, so the bypass login goes to the
                // same server as the current session.
                AppSettingsManager.Instance.SetServer(UserDefaultsManager.Server);

                LoginRequestType = LoginRequestType.SwitchCompany;

                AuthenticationModel authentication = await _authenticationService.GetBypassLogin(userId);

                // A missing response and an empty access token are both treated as failure: the
                // user sees an alert, the modal closes, and the stored session is left as it was.
                if (authentication == null || string.IsNullOrEmpty(authentication.Access_Token))
                {
            
                    await _dialogService.ShowDisplayAlertView(
                        Constants.ALERTVIEW_FAILED_TITLE,
                        Constants.ALERTVIEW_FAILED_MESSAGE,
                        Constants.ALERTVIEW_OK,
                        false);

                    await _navigationService.PopModalAsync();


                    return;
                }
                // A non-numeric PersonId throws here and goes to the general catch, which pops the
                // modal.
                int personId = int.Parse(authentication.PersonId);

                // Unlike the base class, this clearing is awaited, so the old company's reports
                // are gone before the new identity is stored.
                await CachedData.Instance.CachedIncidentReport.RemoveAll();
                UserDefaultsManager.CurrentUserPersonId = personId;
                AppCenter.SetUserId(authentication.Username);

                FreshChatManager.GetInstance().ResetDetails();

                AdvanceAuthenticationUtility.SetUserDefaultsToken(authentication);

                // Replacing MainPage with a new navigation root discards the current stack, modal
                // included, and LoginPage's constructor marks the app as off the main page.
                App.Current.MainPage = new CustomNavigationPage(new LoginPage());
            }
            catch (GalbeRio.Common.Models.CommonRequest.NoInternetException ex)
            {
                // With no connection, the alert is shown but the modal stays open, so the user can
                // retry.
                await _dialogService.ShowDisplayAlertView(
                 Constants.ALERTVIEW_FAILED_TITLE,
                 Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE,
                 Constants.ALERTVIEW_OK,
                 false);
            }
            catch(Exception ex)
            {

                var excep = ex;
                var attributes = new Dictionary<string, string>
                {
                    { Constants.ANALYTICS_METHOD_KEY, $"{nameof(SwitchCompanyViewModel)}.{nameof(SwitchCompanyAsync)}" }
                };
                // The tracked method key is built with nameof, so it reads
                // "SwitchCompanyViewModel.SwitchCompanyAsync".
                Crashes.TrackError(excep, attributes);
                await _dialogService.ShowFailedDisplayAlertView(false);
                await _navigationService.PopModalAsync();

            }
            finally {
                // Runs on every path, including the early return after a failed bypass login, so
                // the busy state always clears.
                IsBusy = false;
            }
        }
    }
}
