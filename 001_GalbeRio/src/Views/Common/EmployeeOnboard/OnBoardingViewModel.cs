/*
 * Asks the employee service whether the current user must complete onboarding, stores the answer
 * in a bindable flag and passes it to a handler. It also builds the workflow URL that a web view
 * can load. The check starts from the constructor and runs on the main thread, with IsBusy set
 * around it. Validation, connectivity and other failures each show their own dialog.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

using GalbeRio.Client;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Helpers;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.EmployeeOnboard
{
    public class OnBoardingViewModel : BaseViewModel
    {
        /// <summary>
        /// Raised with the onboarding flag after each successful status check, with a null sender;
        /// nothing is raised when the check fails.
        /// </summary>
        public EventHandler<bool> OnBoardingProcessHandler;

        private readonly IEmployeeService _employeeService;
        private readonly IDialogService _dialogService;

        private bool _hasOnBoardingRequest;
        public bool HasOnBoardingRequest
        {
            get => _hasOnBoardingRequest;
            set
            {
                _hasOnBoardingRequest = value;
                OnPropertyChanged(nameof(HasOnBoardingRequest));
            }
        }

        /// <summary>
        /// Rebuilt on every read from the configured base endpoint, the current employee and
        /// company ids, and a file-viewing key made from the cached employee's PersonID.
        /// </summary>
        public string UrlSource =>
            $"{AppSettingsManager.Instance.AppSettings.BaseEndpoint}/mvc/workflow?employeeId={UserDefaultsManager.CurrentUserEmployeeId}&companyId={UserDefaultsManager.CurrentUserCompanyId}&fileViewingKey={FileViewerKeyUtility.Create(CachedData.Instance.CurrentEmployee.PersonID)}";

        public OnBoardingViewModel(
            IEmployeeService employeeService,
            IDialogService dialogService)
        {
            _employeeService = employeeService;
            _dialogService = dialogService;
            GetOnBoardingStatus();
        }
        
        public void GetOnBoardingStatus()
        {
            // Posted to the main thread so the property setters and dialogs run there; the method
            // returns before the status check completes.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    IsBusy = true;

                    HasOnBoardingRequest = (await _employeeService.CheckOnboardingStatus(UserDefaultsManager.CurrentUserCompanyId, UserDefaultsManager.CurrentUserEmployeeId)).IsOnBoardingRequired;

                    if (OnBoardingProcessHandler != null)
                    {
                        OnBoardingProcessHandler(null, HasOnBoardingRequest);
                    }
                }
                catch (ApiValidationException validationEx)
                {
                    ErrorResponse errorResponse = validationEx.GetValidationResult();
                    await _dialogService.ShowFailedDisplayAlertView(errorResponse.Message, errorResponse.Code, false);
                }
                catch (NoInternetException)
                {
                    await _dialogService.ShowNoInternetExceptionAlertView();
                }
                catch (Exception ex)
                {
                    // Unexpected errors are reported to App Center crash analytics, tagged with
                    // this method's name, before a generic failure alert is shown.
                    Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "OnBoardingViewModel.GetOnBoardingStatus" } });
                    await _dialogService.ShowFailedDisplayAlertView(false);
                }
                finally
                {
                    // Runs on success and on every caught failure, so the busy indicator is always
                    // cleared.
                    IsBusy = false;
                }

            });
        }
    }
}
