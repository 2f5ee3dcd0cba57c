/*
 * Drives a forgot-password screen: the send command checks the bound email address, looks up the
 * user's server and stores it in UserDefaultsManager and AppSettingsManager, then asks the
 * employee service for a password reset. The reset status returned is turned into an alert through
 * the dialog service, or passed to EmailUpdateResponseEventHandler subscribers. The server lookup
 * and storage always run before the reset request, and any failure along the way ends in a failure
 * alert rather than an exception.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Client;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.ForgotPassword.ViewModel
{
    public class ForgotPasswordViewModel:BaseViewModel
    {
        public string EmailAddress
        {
            get
            {
                return _emailAddress;
            }
            set
            {
                _emailAddress = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts empty rather than null so the Trim call in the send command works before the user
        /// types anything. A null assigned later makes Trim throw, and the general catch then shows
        /// the generic failure alert.
        /// </summary>
        private string _emailAddress = String.Empty;

        public ForgotPasswordViewModel(
            IEmployeeService employeeService,
            AuthenticationService authenticationService,
            IDialogService dialogService )
        {
            _employeeService = employeeService;
            _dialogService =  dialogService;
            _authenticationService = authenticationService;
        }
        private readonly IEmployeeService _employeeService;
        private readonly IDialogService _dialogService;
        private readonly AuthenticationService _authenticationService;
        /// <summary>
        /// A public delegate field rather than an event, so any holder can replace or invoke it; it
        /// receives a null sender and the reset status.
        /// </summary>
        public EventHandler<ForgotPasswordStatus> EmailUpdateResponseEventHandler;

        
        /// <summary>
        /// The getter builds a new Command each time it is read, so each binding read gets a
        /// separate instance.
        /// </summary>
        public ICommand SendEmailCommand => new Command(async () =>
        {
            try
            {
                // Trimming makes whitespace-only input count as empty, e.g. "   " gets the
                // no-email alert.
                if (this.EmailAddress.Trim().Equals(String.Empty))
                {
                    await _dialogService.ShowDisplayAlertView(
                        Constants.ALERTVIEW_FAILED_TITLE,
                        Constants.ALERTVIEW_NO_EMAIL,
                        Constants.ALERTVIEW_OK, false); 
                    return;
                }

                // The untrimmed address is validated, so surrounding spaces reach
                // IsValidEmail.Check.
                if (!IsValidEmail.Check(EmailAddress))
                {
                    await _dialogService.ShowDisplayAlertView(
                        Constants.ALERTVIEW_FAILED_TITLE,
                        Constants.ALERTVIEW_INVALID_EMAIL,
                        Constants.ALERTVIEW_OK, false); 
                    return;
                }

                // Reads the backing field directly; it holds the same value as EmailAddress.
                var result = await new AccountIdentityManager(_authenticationService).GetUserServer(this._emailAddress);
                UserDefaultsManager.Server = result;
                AppSettingsManager.Instance.SetServer(result);

                var model = await this.RequestForgotPassword();
                // Null means the service call threw (swallowed in RequestForgotPassword) or
                // returned null; both show the generic failure alert.
                if (model == null)
                {
                    await _dialogService.ShowDisplayAlertView(
                        Constants.ALERTVIEW_FAILED_TITLE,
                        Constants.ALERTVIEW_FAILED_MESSAGE,
                        Constants.ALERTVIEW_OK, false);
                    return;
                }

                // A status not listed here ends the command with no alert and no event.
                switch (model.Status)
                {
                    case ForgotPasswordStatus.EmailDoesNotExist:
                        await _dialogService.ShowDisplayAlertView(
                            Constants.ALERTVIEW_FAILED_TITLE,
                            Constants.ALERTVIEW_EMAIL_NOT_EXIST,
                            Constants.ALERTVIEW_OK, false);
                        break;
                    case ForgotPasswordStatus.EmailResetPassword:
                        await _dialogService.ShowDisplayAlertView(
                            Constants.ALERTVIEW_EMAIL_RESET_TITLE,
                            Constants.ALERTVIEW_EMAIL_RESET_MESSAGE,
                            Constants.ALERTVIEW_OK, false);
                        // Listeners are notified only for EmailResetPassword and
                        // EmailConfirmation, with a null sender; EmailConfirmation shows no alert
                        // of its own, so the listener must report it.
                        EmailUpdateResponseEventHandler?.Invoke(null, model.Status);
                        break;
                    case ForgotPasswordStatus.EmailConfirmation:
                        EmailUpdateResponseEventHandler?.Invoke(null, model.Status);
                        break;
                    case ForgotPasswordStatus.NoEmailProvided:
                        await _dialogService.ShowDisplayAlertView(
                            Constants.ALERTVIEW_FAILED_TITLE,
                            Constants.ALERTVIEW_NO_EMAIL,
                            Constants.ALERTVIEW_OK, false);
                        break;
                    case ForgotPasswordStatus.StandardLoginAccessNotAllowed:
                        await _dialogService.ShowDisplayAlertView(
                            Constants.ALERTVIEW_FAILED_TITLE,
                            Constants.ALERTVIEW_EMAIL_RESET_STANDARD_LOGIN_NOT_ALLOWED_MESSAGE,
                            Constants.ALERTVIEW_OK, false);
                        break;
                }
            }
            catch (Client.BaseHttpClient.APIVersion1.ApiValidationException validationException)
            {
                await _dialogService.ShowDisplayAlertView(
                    Constants.ALERTVIEW_FAILED_TITLE,
                    validationException.Message,
                    Constants.ALERTVIEW_OK, false); 
            }
            catch(Exception)
            {
                await _dialogService.ShowDisplayAlertView(
                    Constants.ALERTVIEW_FAILED_TITLE,
                    Constants.ALERTVIEW_FAILED_MESSAGE,
                    Constants.ALERTVIEW_OK, false); 
            }
        });

        /// <summary>
        /// Returns the service's PasswordUpdate, or null when the call fails; an empty address
        /// yields NoEmailProvided with no service call.
        /// </summary>
        async Task<PasswordUpdate> RequestForgotPassword()
        {
            if (String.IsNullOrEmpty(EmailAddress))
            {
                return new PasswordUpdate()
                {
                    Email = EmailAddress,
                    Status = ForgotPasswordStatus.NoEmailProvided    
                };
            }
            PasswordUpdate response = null;
            try
            {
                // IsBusy covers only the service call, and the finally block clears it even when
                // the call throws.
                this.IsBusy = true;
                response = await _employeeService.SendPasswordReset(new PasswordUpdate()
                {
                    Email = EmailAddress
                });
            }
            catch(Exception)
            {
                //Do nothing
            }
            finally
            {
                this.IsBusy = false;
            }
            return response;
        }


    }
}
