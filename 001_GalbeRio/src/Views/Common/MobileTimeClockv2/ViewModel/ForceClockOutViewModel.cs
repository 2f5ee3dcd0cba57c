/*
 * Performs a forced clock-out of the employee's current shift from a mobile time clock page. The
 * clock-out command chooses one of two paths. A shift with an EmployeeSchedule takes the
 * published-shift path, and one without it takes the unscheduled path, which uses its
 * TimeSheetEntry. Each path reads the signatures and the site position, runs a validator, and
 * stops with an alert on any listed failure code. It may then capture a photo, sends the clock-out
 * as off-site with type ForceClockOut, and, if the company enables it, registers a wage advance
 * fund for the new entry. A finally block reports the outcome and always resets IsBusy.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.TimeClock;
using GalbeRio.Common.Models.WadgeAdvancement;
using GalbeRio.Helpers;
using GalbeRio.UtilityClass;
using GalbeRio.Views.Common.WelfareCheck;

namespace GalbeRio.Views.Common.MobileTimeClockv2.ViewModel
{
    /// <summary>
    /// View model for the force clock-out page. It reuses the base time clock view model's
    /// services, request helpers, signature delegates, GPS state and page handling.
    /// </summary>
    public class ForceClockOutViewModel : BaseMobileTimeClockViewModel
    {
        /// <summary>
        /// Backing field for the shift being clocked out. It is read by both button properties and
        /// by both clock-out paths.
        /// </summary>
        EmployeeScheduleShift _employeeScheduleShift;
        /// <summary>
        /// Set once in the constructor and passed unchanged to both clock-out requests as their
        /// manager clock-out flag.
        /// </summary>
        bool _isManagerClockOut;

        /// <summary>
        /// Raises a change notification on every set, even when the value is unchanged.
        /// </summary>
        public override EmployeeScheduleShift EmployeeScheduleShift
        {
            get => _employeeScheduleShift;
            set
            {
                _employeeScheduleShift = value;
                OnPropertyChanged(nameof(EmployeeScheduleShift));
            }
        }

        /// <summary>
        /// True only when all three hold: the company enables customer sign-on at clock-off, the
        /// shift has manager sign-off enabled, and the shift type is ManagerScheduled,
        /// ManagerRequestTimeOff or SelfScheduled. The result is false when there is no shift.
        /// </summary>
        public override bool IsSubmitToManagerForApprovalButtonShown
        {
            get
            {
                if (EmployeeScheduleShift == null)
                {
                    return false;
                }

                var isEmployeeScheduleTypeSupported = EmployeeScheduleShift.EmployeeScheduleType == EmployeeScheduleType.ManagerScheduled
                                                      || EmployeeScheduleShift.EmployeeScheduleType == EmployeeScheduleType.ManagerRequestTimeOff
                                                      || EmployeeScheduleShift.EmployeeScheduleType == EmployeeScheduleType.SelfScheduled;

                // Reads the sign-off flag from EmployeeSchedule when there is one, and otherwise
                // from TimeSheetEntry. For example, an unscheduled shift with no schedule takes
                // the flag from its timesheet entry.
                var isManagerSignOffEnabled = EmployeeScheduleShift.EmployeeSchedule != null ? EmployeeScheduleShift.EmployeeSchedule.IsManagerSignOffEnabled : EmployeeScheduleShift.TimeSheetEntry.IsManagerSignOffEnabled;

                return CachedData.Instance.CompanyConfig.EnableCustomerSignOnClockOff
                       & isManagerSignOffEnabled
                       & isEmployeeScheduleTypeSupported;
            }
        }

        /// <summary>
        /// The opposite of the submit-for-approval button whenever a shift exists, so at most one
        /// of the two buttons is shown. With no shift, neither is shown.
        /// </summary>
        public bool IsClockOutButtonShown
        {
            get
            {
                if (EmployeeScheduleShift == null)
                {
                    return false;
                }

                if (IsSubmitToManagerForApprovalButtonShown)
                {
                    return false;
                }

                return true;
            }
        }
        
        /// <summary>
        /// Stores the shift, the dialog service and the manager flag. The shift goes through the
        /// property setter, so bindings are notified at construction.
        /// </summary>
        public ForceClockOutViewModel(EmployeeScheduleShift employeeScheduleShift, IDialogService dialogService,
            bool isManagerClockOut = false)
        {
            EmployeeScheduleShift = employeeScheduleShift;
            _dialogService = dialogService;
            _isManagerClockOut = isManagerClockOut;

            // As on the other clock pages, background location listening is started so that a
            // cached GPS fix exists for the clock-out; without it the fix never comes.
            if (!Plugin.Geolocator.CrossGeolocator.Current.IsListening)
            {
                DependencyService.Get<IBackgroundTasks>().StartLocationListening();
            }
        }


        /// <summary>
        /// A new Command is built each time this property is read. The IsBusy check drops taps made
        /// while an earlier clock-out is still running, because both paths set IsBusy first and
        /// clear it only in their finally block.
        /// </summary>
        public override ICommand ClockOutCommand => new Command(async ()=>
        {
            if (IsBusy)
            {
                return;
            }

            // With no shift there is nothing to clock out, so the tap is ignored without any
            // alert.
            if (EmployeeScheduleShift == null)
            {
                return;
            }

            // Takes the latest cached GPS fix before validation. The validator receives this
            // value, so a missing fix shows up as the GPSPositionIsNull result.
            CurrentPosition = CachedData.Instance.MobilePositionGPS;
            // Published shifts carry an EmployeeSchedule. Otherwise only a TimeSheetEntry is used,
            // on the unscheduled path.
            if (EmployeeScheduleShift.EmployeeSchedule != null)
            {
                await ClockOutPublishedShift();
            }
            else
            {
                await ClockOutUnscheduledShift();
            }
        });

        /// <summary>
        /// Clocks out a published shift. It validates the inputs, captures an optional photo, sends
        /// the scheduled clock-out request, then registers an optional wage advance fund before
        /// reporting in finally.
        /// </summary>
        async Task ClockOutPublishedShift()
        {
            // Three states: null means the method stopped early after showing its own alert, so
            // finally adds nothing. True means success, including the invalid virtual account
            // case. False means an unexpected exception.
            bool? isSuccess = null;
            bool hasInvalidVirtualAccountSetup = false;
            CompanyConfig wageAdvancementConfiguration = null;
            EmployeeClockOutFund employeeClockOutFund = null;
            // Set before the first await so that repeated taps are rejected by the command. Every
            // return inside try still passes through finally, which clears it.
            IsBusy = true;
            // Force clock-outs are always recorded as off site, with the ForceClockOut type.
            var isClockOutOffSite = true;
            var timeClockOffSiteType = TimeClockOffSiteType.ForceClockOut;

            TimeClockValidationResult timeClockValidationResult = null;
            try
            {
                // Marks the validation phase. It is switched to ClockOut only once validation and
                // photo capture have passed.
                RequestType = MobileTimeClockRequestType.ValidatingData;

                var signatureByteArray = await SignatureFromStream();
                // The customer signature is read only when the delegate is set. Otherwise null is
                // passed to the validator and to the request.
                var customerSignatureByteArray = CustomerSignatureFromStream != null ? await CustomerSignatureFromStream() : null;
                // The site position is looked up from the schedule's PositionId. The validator
                // compares it with CurrentPosition.
                var position = await _locationService.GetMobileTimeClockPosition(EmployeeScheduleShift.EmployeeSchedule.PositionId);

                // The validator receives the device fix, both signatures, the manager-approval
                // flag and the customer name, and returns a result code plus the resolved site.
                timeClockValidationResult = await new MobileTimeClockValidator().ValidateForceClockOutPublishedShiftClockOut(EmployeeScheduleShift.EmployeeSchedule, position,
                        CurrentPosition, signatureByteArray, IsManagerClockOutApproval, CustomerName, customerSignatureByteArray);

                // Each case listed here shows an alert and returns, leaving isSuccess null. Any
                // result code not listed falls through and the clock-out goes ahead.
                switch (timeClockValidationResult.ResultCode)
                {
                    case TimeClockValidationResultCode.SiteIsNull:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.GPSNotEnabled:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMECLOCK_NEEDS_GPS_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.UsingMockLocation:
                        // A mock location is logged against the schedule's location and the
                        // resolved site before the alert, so the log is sent even if the user
                        // dismisses the alert at once.
                        await RequestAddMobileTimeClockLog(MobileTimeClockLogType.MockLocation, MobileTimeClockActionType.ForceClockOut,
                           EmployeeScheduleShift.EmployeeSchedule.LocationId, timeClockValidationResult.Site, null);
                        
                        Analytics.TrackEvent(Constants.ANALYTICS_MOBILETIMECLOCK_ISMOCKLOCATION_KEY, new Dictionary<string, string>
                        {
                            { "Employee Email", UserDefaultsManager.CurrentUserEmail }
                        });
                        
                        await _dialogService.ShowFailedDisplayAlertView(
                            Constants.ALERTVIEW_TIMECLOCK_MOCK_LOCATION_DETECTED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.GPSPositionIsNull:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMECLOCK_NEEDS_HIGH_GPS_ACCURACY_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.SignatureRequired:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_SIGNATURE_REQUIRED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.CustomerNameRequired:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_CUSTOMER_NAME_REQUIRED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.CustomerSignatureRequired:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_CUSTOMER_SIGNATURE_REQUIRED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.HasDraftIncidentReport:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_CLOCKOUT_HAVE_DRAFT_INCIDENT_REPORT_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.DeviceTimeTampered:
                        // The device-tampered log carries arguments built from the site. It is
                        // sent before the failure alert is shown.
                        var dicArgs = MobileTimeClockUtility.GenerateDeviceTamperedArguments(timeClockValidationResult.Site );
                       await RequestAddMobileTimeClockLog(MobileTimeClockLogType.DeviceTimeTampered,
                            MobileTimeClockActionType.ForceClockOut, EmployeeScheduleShift.EmployeeSchedule.LocationId, timeClockValidationResult.Site, dicArgs);
                        await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE,
                            Constants.ALERTVIEW_TIMECLOCK_DEVICE_TIME_TAMPERED_MESSAGE,
                            Constants.ALERTVIEW_OK);
                        return;
                }

                // A photo is required only when the submit-for-approval button is hidden and the
                // company enables mobile photo capture.
                if (!IsSubmitToManagerForApprovalButtonShown && CachedData.Instance.CompanyConfig.MobilePhotoCaptureEnabled)
                {
                    var isSuccessCapturePhoto = await CapturePhoto();
                    
                    // A failed or cancelled capture returns with isSuccess still null, so no
                    // success or failure alert follows.
                    if (!isSuccessCapturePhoto)
                    {
                        return;
                    }
                }

                RequestType = MobileTimeClockRequestType.ClockOut;
                
                // Sends the clock-out with off-site type ForceClockOut, the resolved site, the
                // manager flag, both signatures and any captured PhotoByteArray. The returned id
                // is the new time clock entry.
                var timeClockEntryId = await RequestScheduledClockOut(true, true, 
                    isClockOutOffSite, timeClockValidationResult.Site, timeClockOffSiteType, _isManagerClockOut, signatureByteArray, customerSignatureByteArray, PhotoByteArray);

                // An id of 0 skips the wage advance steps, but the clock-out still counts as a
                // success.
                if (timeClockEntryId != 0)
                {
                    // The config is fetched only after a clock-out that returned an entry. Finally
                    // checks it again before adding the wage advance text.
                    wageAdvancementConfiguration = await _companyService.GetCompanyConfig("EnableWageAdvancement");
                    if (wageAdvancementConfiguration != null && wageAdvancementConfiguration.ToBooleanValue())
                    {
                        employeeClockOutFund = await _wageAdvancementService.AddFundWithTimeClockEntryId(timeClockEntryId);
                    }
                }
                
                // Reached only when the request and the optional fund registration have both
                // completed without throwing.
                isSuccess = true;
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE,
                    Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE,
                    Constants.ALERTVIEW_OK);
                return;
            }
            catch (ApiValidationException ex)
            {
                // An invalid virtual account setup is treated as a completed clock-out: the shift was
                // recorded, so the success path runs and appends the virtual account setup notice
                // instead of showing an error.
                if (ex.GetFirstErrorCode() == GalbeRio.Client.BaseHttpClient.APIVersion2.ErrorCode.InvalidVirtualAccountSetup)
                {
                    isSuccess = true;
                    hasInvalidVirtualAccountSetup = true;
                }
                else
                {
                    // Any other API validation error shows the server's first message. isSuccess
                    // stays null, so no generic failure alert is added.
                    await _dialogService.ShowFailedDisplayAlertView(ex.GetFirstErrorMessage());
                    return;
                }
                
            }
            catch (Exception e)
            {
                // Any other exception, including one thrown by the fund registration after a
                // completed request, is tracked with the site if validation had produced one, and
                // is reported as a failure in finally.
                isSuccess = false;

                MobileTimeClockUtility.TrackError(e, timeClockValidationResult?.Site, EmployeeScheduleShift, "MobileTimeClockViewModel.ClockOutPublishedShift");
            }
            finally
            {
                // Success covers both the normal path and the invalid virtual account case.
                if (isSuccess.HasValue && isSuccess.Value)
                {

                    Analytics.TrackEvent(Constants.ANALYTICS_MOBILETIMECLOCK_CLOCKOUT_SUCCESS_KEY, new Dictionary<string, string>
                    {
                        { "Employee Email", UserDefaultsManager.CurrentUserEmail }
                    });
                    
                    // Subcontracted employees get the subcontractor message, formatted with
                    // SubcontractName, but only when the company shows subcontractors to staff.
                    // Everyone else gets the standard success message.
                    var alertMessage = CachedData.Instance.CurrentEmployee.IsSubcontract && CachedData.Instance.CompanyConfig.ShowSubcontractorToStaff ? string.Format(Constants.ALERTVIEW_SUCCESS_CLOCKOUT_SUBCONTRACTOR_MESSAGE , CachedData.Instance.CurrentEmployee.SubcontractName) : Constants.ALERTVIEW_SUCCESS_CLOCKOUT_MESSAGE;

                    if (wageAdvancementConfiguration != null && wageAdvancementConfiguration.ToBooleanValue() && employeeClockOutFund != null)
                    {
                        // The $ before the brace is literal text. For example, an Amount of 12.5
                        // appends "This shift qualifies for wage advance $12.50 available".
                        alertMessage = $"{alertMessage} This shift qualifies for wage advance ${employeeClockOutFund.Amount:F2} available";
                    }

                    if (hasInvalidVirtualAccountSetup)
                    {
                        // In the invalid virtual account case the wage advance variables are still
                        // null, so only this notice is appended.
                        alertMessage = $"{alertMessage} {Constants.ALERTVIEW_TIMECLOCK_HAS_INVALID_VIRTUAL_ACCOUNT_SETUP_MESSAGE}";
                    }
                    
                    // The welfare check is cleared only on success, before the success alert is
                    // shown.
                    WelfareCheckManager.GetInstance().ClearWelfareCheck();
                    
                    await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_SUCCESS_TITLE,
                        alertMessage,
                        Constants.ALERTVIEW_OK);

                    // The page is closed after the user dismisses the success alert, and only if
                    // it is still present.
                    if (IsPagePresent)
                    {
                        await ClosePage();
                    }
                }

                // Reached only through the general exception catch.
                if (isSuccess.HasValue && !isSuccess.Value)
                {
                    Analytics.TrackEvent(Constants.ANALYTICS_MOBILETIMECLOCK_CLOCKOUT_FAILED_KEY, new Dictionary<string, string>
                    {
                        { "Employee Email", UserDefaultsManager.CurrentUserEmail }
                    });
                    
                    // The failure alert is queued on the main thread and not awaited, so IsBusy is
                    // reset before the user sees or dismisses it.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE,
                            Constants.ALERTVIEW_FAILED_MESSAGE,
                            Constants.ALERTVIEW_OK);
                    });
                }

                IsBusy = false;
            }
        }

        /// <summary>
        /// Clocks out a shift that has no published schedule, using its TimeSheetEntry. It follows
        /// the same steps and outcome rules as the published-shift path, with unscheduled validator
        /// and request calls.
        /// </summary>
        async Task ClockOutUnscheduledShift()
        {
            // Same three states as the published path: null for an early stop with its own alert,
            // true for success, false for an unexpected exception.
            bool? isSuccess = null;
            bool hasInvalidVirtualAccountSetup = false;
            CompanyConfig wageAdvancementConfiguration = null;
            EmployeeClockOutFund employeeClockOutFund = null;
            // IsBusy is set before the first await and cleared in finally, so the command rejects
            // repeated taps in the meantime.
            IsBusy = true;
            // Force clock-outs are always sent as off-site with the ForceClockOut type, as on the
            // published path.
            var isClockOutOffSite = true;
            var timeClockOffSiteType = TimeClockOffSiteType.ForceClockOut;


            TimeClockValidationResult timeClockValidationResult = null;
            try
            {
                // Unlike the published path, RequestType is not switched to ClockOut before the
                // request is sent.
                RequestType = MobileTimeClockRequestType.ValidatingData;
                
                var signatureByteArray = await SignatureFromStream();
                var customerSignatureByteArray = CustomerSignatureFromStream != null ? await CustomerSignatureFromStream() : null;
                // If the timesheet entry's PositionId has no value, .Value throws before
                // validation. The general catch then reports a failure with a null site.
                var position = await _locationService.GetMobileTimeClockPosition(EmployeeScheduleShift.TimeSheetEntry.PositionId.Value);

                // This validator takes the timesheet entry rather than a schedule, with the same
                // fix, signatures, approval flag and customer name.
                timeClockValidationResult = await new MobileTimeClockValidator().ValidateForceClockOutUnscheduledShiftClockOut(EmployeeScheduleShift.TimeSheetEntry, position,
                    CurrentPosition, signatureByteArray, IsManagerClockOutApproval, CustomerName, customerSignatureByteArray);

                // Any listed code shows an alert and returns with isSuccess null. Any other code
                // lets the clock-out proceed.
                switch (timeClockValidationResult.ResultCode)
                {
                    case TimeClockValidationResultCode.SiteIsNull:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.GPSNotEnabled:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMECLOCK_NEEDS_GPS_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.UsingMockLocation:
                        // The mock-location log uses the timesheet entry's LocationId, because
                        // there is no schedule on this path.
                        await RequestAddMobileTimeClockLog(MobileTimeClockLogType.MockLocation, MobileTimeClockActionType.ForceClockOut,
                            EmployeeScheduleShift.TimeSheetEntry.LocationId, timeClockValidationResult.Site, null);
                        
                        Analytics.TrackEvent(Constants.ANALYTICS_MOBILETIMECLOCK_ISMOCKLOCATION_KEY, new Dictionary<string, string>
                        {
                            { "Employee Email", UserDefaultsManager.CurrentUserEmail }
                        });
                        
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMECLOCK_MOCK_LOCATION_DETECTED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.GPSPositionIsNull:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMECLOCK_NEEDS_HIGH_GPS_ACCURACY_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.SignatureRequired:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_SIGNATURE_REQUIRED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.CustomerNameRequired:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_CUSTOMER_NAME_REQUIRED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.CustomerSignatureRequired:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_CUSTOMER_SIGNATURE_REQUIRED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.HasDraftIncidentReport:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_CLOCKOUT_HAVE_DRAFT_INCIDENT_REPORT_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.DeviceTimeTampered:
                        // Arguments are built from the resolved site and logged against the
                        // timesheet entry's location before the alert.
                        var dicArgs = MobileTimeClockUtility.GenerateDeviceTamperedArguments(timeClockValidationResult.Site);
                        await RequestAddMobileTimeClockLog(MobileTimeClockLogType.DeviceTimeTampered,
                            MobileTimeClockActionType.ForceClockOut, EmployeeScheduleShift.TimeSheetEntry.LocationId, timeClockValidationResult.Site, dicArgs);
                        await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE,
                            Constants.ALERTVIEW_TIMECLOCK_DEVICE_TIME_TAMPERED_MESSAGE,
                            Constants.ALERTVIEW_OK);
                        return;
                }


                // Photo capture follows the same rule as the published path. A failed capture
                // returns with no further alert.
                if (!IsSubmitToManagerForApprovalButtonShown && CachedData.Instance.CompanyConfig.MobilePhotoCaptureEnabled)
                {
                    var isSuccessCapturePhoto = await CapturePhoto();
                    
                    if (!isSuccessCapturePhoto)
                    {
                        return;
                    }
                }
                
                // The argument order differs from the scheduled request: the off-site type comes
                // before the site, and there is one leading flag instead of two.
                var timeClockEntryId = await RequestUnscheduleShiftClockOut(true, isClockOutOffSite, 
                    timeClockOffSiteType, timeClockValidationResult.Site, _isManagerClockOut, signatureByteArray, customerSignatureByteArray, PhotoByteArray);

                // As on the published path, a 0 id skips wage advance registration but the
                // clock-out still counts as a success.
                if (timeClockEntryId != 0)
                {
                    wageAdvancementConfiguration = await _companyService.GetCompanyConfig("EnableWageAdvancement");
                    if (wageAdvancementConfiguration != null && wageAdvancementConfiguration.ToBooleanValue())
                    {
                        employeeClockOutFund = await _wageAdvancementService.AddFundWithTimeClockEntryId(timeClockEntryId);
                    }
                }
                
                isSuccess = true;
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE,
                    Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE,
                    Constants.ALERTVIEW_OK);
                return;
            }
            catch (ApiValidationException ex)
            {
                // Same rule as the scheduled path: an invalid virtual account setup still counts as a
                // successful clock-out, with an extra notice added to the success message.
                if (ex.GetFirstErrorCode() == GalbeRio.Client.BaseHttpClient.APIVersion2.ErrorCode.InvalidVirtualAccountSetup)
                {
                    isSuccess = true;
                    hasInvalidVirtualAccountSetup = true;
                }
                else
                {
                    // Other API validation errors show the server's first message. isSuccess stays
                    // null, so no generic failure alert follows.
                    await _dialogService.ShowFailedDisplayAlertView(ex.GetFirstErrorMessage());
                    return;
                }
                
            }
            catch (Exception e)
            {
                // Unexpected exceptions, including the .Value failure above, are tracked and then
                // reported as a failure in finally.
                isSuccess = false;

                MobileTimeClockUtility.TrackError(e, timeClockValidationResult?.Site, EmployeeScheduleShift, "MobileTimeClockViewModel.ClockOutUnscheduledShift");
            }
            finally
            {
                if (isSuccess.HasValue && isSuccess.Value)
                {
                    Analytics.TrackEvent(Constants.ANALYTICS_MOBILETIMECLOCK_CLOCKOUT_SUCCESS_KEY, new Dictionary<string, string>
                    {
                        { "Employee Email", UserDefaultsManager.CurrentUserEmail }
                    });
                    
                    // Chooses the subcontractor or the standard success message by the same rule
                    // as the published path.
                    var alertMessage = CachedData.Instance.CurrentEmployee.IsSubcontract && CachedData.Instance.CompanyConfig.ShowSubcontractorToStaff ? string.Format(Constants.ALERTVIEW_SUCCESS_CLOCKOUT_SUBCONTRACTOR_MESSAGE , CachedData.Instance.CurrentEmployee.SubcontractName) : Constants.ALERTVIEW_SUCCESS_CLOCKOUT_MESSAGE;
                    
                    if (wageAdvancementConfiguration != null && wageAdvancementConfiguration.ToBooleanValue() && employeeClockOutFund != null)
                    {
                        // Appends the formatted fund amount, with two decimals, only when wage
                        // advance is enabled and a fund was returned.
                        alertMessage = $"{alertMessage} This shift qualifies for wage advance ${employeeClockOutFund.Amount:F2} available";
                    }

                    if (hasInvalidVirtualAccountSetup)
                    {
                        alertMessage = $"{alertMessage} {Constants.ALERTVIEW_TIMECLOCK_HAS_INVALID_VIRTUAL_ACCOUNT_SETUP_MESSAGE}";
                    }
                    
                    // Clears the welfare check only after a successful clock-out.
                    WelfareCheckManager.GetInstance().ClearWelfareCheck();
                    
                    await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_SUCCESS_TITLE,
                        alertMessage,
                        Constants.ALERTVIEW_OK);

                    // The page is closed after the success alert, and only if it is still present.
                    if (IsPagePresent)
                    {
                        await ClosePage();
                    }
                }

                if (isSuccess.HasValue && !isSuccess.Value)
                {
                    Analytics.TrackEvent(Constants.ANALYTICS_MOBILETIMECLOCK_CLOCKOUT_FAILED_KEY, new Dictionary<string, string>
                    {
                        { "Employee Email", UserDefaultsManager.CurrentUserEmail }
                    });
                    
                    // The failure alert is posted to the main thread without being awaited, so
                    // IsBusy is reset right away.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE,
                            Constants.ALERTVIEW_FAILED_MESSAGE,
                            Constants.ALERTVIEW_OK);
                    });
                }

                IsBusy = false;
            }
        }
    }
}
