/*
 * Drives the screen where a manager clocks an employee in or out of a shift. It uses a context
 * that carries a published schedule, a timesheet entry, or both, and most display properties
 * prefer the schedule's value and fall back to the timesheet entry. The visibility properties work
 * out the state from the timesheet's clock entries: no Work entry offers clock-in, an open first
 * Work entry offers clock-out, and company sign-off settings can offer manager approval instead.
 * Each command reads signatures, runs MobileTimeClockValidator, shows an alert and stops on a
 * known failure code, optionally captures a photo, then calls the time clock service. On success
 * the shared ManagerTimeClockSuccessAction raises SuccessfulManagerTimeClockEventHandler, shows
 * the message and closes the page, and each finally block resets IsBusy.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Services;
using GalbeRio.Common;
using GalbeRio.Common.Interfaces;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.Question;
using GalbeRio.Helpers;
using GalbeRio.UtilityClass;

namespace GalbeRio.Views.Common.MobileTimeClockv2.ViewModel
{
    /// <summary>
    /// The screen state is computed on every read from ManagerTimeClockContext rather than stored,
    /// so replacing the context changes which buttons the getters report.
    /// </summary>
    public class ManagerTimeClockViewModel: BaseMobileTimeClockViewModel
    {
        private ManagerTimeClockContext _managerTimeClockContext;

        public ManagerTimeClockContext ManagerTimeClockContext
        {
            get => _managerTimeClockContext;
            // Assigning the context reruns SetQuestions straight away, so Questions and
            // IsQuestionViewShown follow the new context; only ManagerTimeClockContext itself is
            // announced, not the derived visibility properties.
            set
            {
                _managerTimeClockContext = value;
                SetQuestions();
                OnPropertyChanged(nameof(ManagerTimeClockContext));
            }  
        }

        /// <summary>
        /// Starts at the device's current time; the constructor replaces it with a shift time when
        /// either the clock-in or clock-out button applies, and otherwise leaves it as is.
        /// </summary>
        private DateTime _selectedTimeClockDateTime = DateTime.Now;
        public DateTime SelectedTimeClockDateTime
        {
            get => _selectedTimeClockDateTime;
            set
            {
                _selectedTimeClockDateTime = value;
                OnPropertyChanged(nameof(SelectedTimeClockDateTime));
            }
        }

        /// <summary>
        /// Computed on each read, so the label switches from the clock-in to the clock-out text
        /// once a Work entry exists in the context.
        /// </summary>
        public string TimeSelectTitle => IsClockInButtonVisible ? Constants.TIMECLOCK_CLOCK_IN_TIME_LABEL : Constants.TIMECLOCK_CLOCK_OUT_TIME_LABEL;

        /// <summary>
        /// The context must be assigned first, because the visibility checks and the custom ID list
        /// below both read it through the property.
        /// </summary>
        public ManagerTimeClockViewModel(ManagerTimeClockContext manageTimeClockContext)
        {
            ManagerTimeClockContext = manageTimeClockContext;
            if (IsClockInButtonVisible)
            {
                // Preselects the scheduled start time; this path reads EmployeeSchedule directly,
                // so a context that offers clock-in is expected to carry a schedule.
                SelectedTimeClockDateTime = ManagerTimeClockContext.EmployeeSchedule.StartTime;
            }

            // The two checks cannot both pass, because clock-in needs no Work entry and clock-out
            // needs one; in the approval state neither passes and the time stays at DateTime.Now.
            if (IsClockOutButtonVisible)
            {
                // Prefers the scheduled end time and falls back to the timesheet entry's end time
                // for unscheduled shifts.
                SelectedTimeClockDateTime = ManagerTimeClockContext?.EmployeeSchedule == null
                    ? ManagerTimeClockContext.TimeSheetEntry.EndTime
                    : ManagerTimeClockContext.EmployeeSchedule.EndTime;
            }
            
            // Builds one blank answer for each enabled custom ID configuration and drops the
            // disabled ones; for example, three configurations with two enabled give two answers,
            // each with an empty Answer for the manager to fill.
            CustomIDAnswers = ManagerTimeClockContext.PositionCustomIDConfigurations.Where(pcc => pcc.IsEnabled).Select(pcc =>
                new CustomIDAnswer
                {
                    CompanyConfigMultiValuesId = pcc.CompanyConfigMultiValuesID,
                    Value = pcc.Value,
                    Answer = string.Empty
                }).ToList();
        }

        /// <summary>
        /// Clock-in is offered when no entries exist at all, or when no entry has the Work
        /// type. A null entry list counts as "not clocked in yet".
        /// </summary>
        public bool IsClockInButtonVisible => ManagerTimeClockContext?.TimeSheetEntry?.TimeClockEntries == null ? true : ManagerTimeClockContext.TimeSheetEntry.TimeClockEntries.FirstOrDefault(tce => tce.EntryType == TimeClockEntryType.Work) == null;

        /// <summary>
        /// Worked case: with a Work entry whose TimeOut is null and the approval state off, this
        /// returns true; once that entry gets a TimeOut it returns false, and a null entry list
        /// always returns false.
        /// </summary>
        public bool IsClockOutButtonVisible
        {
            get
            {
                if (ManagerTimeClockContext?.TimeSheetEntry?.TimeClockEntries == null || IsSubmitToManagerForApprovalButtonShown)
                {
                    return false;
                }

                var lastClockIn = ManagerTimeClockContext.TimeSheetEntry.TimeClockEntries.FirstOrDefault(tce => tce.EntryType == TimeClockEntryType.Work);
                // Only the first Work entry is checked; later clock-in entries do not affect
                // visibility.
                return lastClockIn == null ? false : lastClockIn.TimeOut == null ? true : false;
            }
        }

        /// <summary>
        /// Approval replaces clock-out: the clock-out getter returns false whenever this is true,
        /// and it never applies while clock-in is still offered.
        /// </summary>
        public override bool IsSubmitToManagerForApprovalButtonShown
        {
            get
            {
                if (IsClockInButtonVisible)
                {
                    return false;
                }

                // Takes the sign-off flag from the schedule when one exists, otherwise from the
                // timesheet entry.
                var isManagerSignOffEnable = ManagerTimeClockContext.EmployeeSchedule == null ? ManagerTimeClockContext.TimeSheetEntry.IsManagerSignOffEnabled : ManagerTimeClockContext.EmployeeSchedule.IsManagerSignOffEnabled;
                // Both the company-wide switch and the shift's own flag must be on; either one off
                // leaves the plain clock-out button.
                return CachedData.Instance.CompanyConfig.EnableCustomerSignOnClockOff && isManagerSignOffEnable;
            }
        }

        public string ScheduleDisplayText
        {
            get
            {
                // Both ends of the range come from the same source, either the schedule or the
                // timesheet entry, so the text never mixes the two.
                var scheduleShiftStartTime = ManagerTimeClockContext.EmployeeSchedule == null ? ManagerTimeClockContext.TimeSheetEntry.StartTime : ManagerTimeClockContext.EmployeeSchedule.StartTime;
                var scheduleShiftEndtime = ManagerTimeClockContext.EmployeeSchedule == null ? ManagerTimeClockContext.TimeSheetEntry.EndTime : ManagerTimeClockContext.EmployeeSchedule.EndTime;
                // Formats the shift as "start - end" using the shared default time format.
                return $"{scheduleShiftStartTime.ToString(Constants.DEFAULT_TIME_FORMAT)} - {scheduleShiftEndtime.ToString(Constants.DEFAULT_TIME_FORMAT)}";
            }
        }

        /// <summary>
        /// Prefers the schedule's location name and falls back to the timesheet entry's.
        /// </summary>
        public string CustomerDisplayText => ManagerTimeClockContext.EmployeeSchedule == null ? ManagerTimeClockContext.TimeSheetEntry.LocationName : ManagerTimeClockContext.EmployeeSchedule.LocationName;

        /// <summary>
        /// Prefers the schedule's position name and falls back to the timesheet entry's.
        /// </summary>
        public string SiteDisplayText => ManagerTimeClockContext.EmployeeSchedule == null ? ManagerTimeClockContext.TimeSheetEntry.PositionName : ManagerTimeClockContext.EmployeeSchedule.PositionName;

        public DateTime ShiftStartDate => ManagerTimeClockContext.EmployeeSchedule == null ? ManagerTimeClockContext.TimeSheetEntry.StartTime : ManagerTimeClockContext.EmployeeSchedule.StartTime;

        /// <summary>
        /// The flag's name differs by source: the schedule exposes
        /// IsPositionSignatureTimeClockEnabled, while the timesheet entry exposes
        /// IsSignatureTimeClockEnabled.
        /// </summary>
        public bool IsSignatureViewVisible => ManagerTimeClockContext.EmployeeSchedule == null ? ManagerTimeClockContext.TimeSheetEntry.IsSignatureTimeClockEnabled : ManagerTimeClockContext.EmployeeSchedule.IsPositionSignatureTimeClockEnabled;

        /// <summary>
        /// The getter builds a new Command on every read; the IsBusy check is what stops a second
        /// tap from starting another clock-in while one is running.
        /// </summary>
        public ICommand ManagerClockInCommand => new Command(async () =>
        {
            if (IsBusy)
            {
                return;
            }

            // Three states: null means the flow stopped on validation, photo capture, an API error
            // or no connection, false means an unexpected exception, and only true runs the
            // success action in finally.
            bool? isSuccess = null;
            IsBusy = true;
            RequestType = MobileTimeClockRequestType.ValidatingData;
            TimeClockValidationResult timeClockValidationResult = null;
            // Takes the cached GPS fix once here, so RequestClockIn stamps the entry with the
            // position from the time of the tap.
            CurrentPosition = CachedData.Instance.MobilePositionGPS;
            try
            {
                // The signature is read before validation because the validator decides whether a
                // missing signature blocks the clock-in.
                var signatureByteArray = await SignatureFromStream();
                var mobileTimeClockValidator = new MobileTimeClockValidator();
                // Clock-in is validated against the schedule alone, not the timesheet entry,
                // together with the chosen time, the note, the custom ID answers and the
                // signature.
                timeClockValidationResult = await mobileTimeClockValidator.ValidateManagerPublishedShiftClockIn(SelectedTimeClockDateTime, TimeSheetNoteString, ManagerTimeClockContext.EmployeeSchedule, CustomIDAnswers, signatureByteArray);
                // Each listed code shows an alert and returns; any code not listed, including a
                // passing result, falls through to photo capture and the request.
                switch (timeClockValidationResult.ResultCode)
                {
                    case TimeClockValidationResultCode.EmployeeScheduleShiftNull:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.ClockInTimeIsGreaterThanShiftEndTime:
                        string message = string.Format(Constants.ALERTVIEW_CLOCKIN_AFTER_END_SHIFT_TIME);
                        await _dialogService.ShowFailedDisplayAlertView(message);
                        return;
                    case TimeClockValidationResultCode.SiteIsNull:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.SignatureRequired:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_SIGNATURE_REQUIRED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.TimeSheetNoteRequired:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMECLOCK_MANAGER_CLOCKIN_NO_TIMESHEETNOTE_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.TimeSheetEntryNull:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.TimeClockEntryNull:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.CustomIDAnswersRequired:
                        await _dialogService.ShowFailedDisplayAlertView("CustomID Required.");
                        return;
                }

                // When photo capture is required and fails or is cancelled, the command returns
                // with no alert; finally still clears IsBusy.
                if (CachedData.Instance.CompanyConfig.MobilePhotoCaptureEnabled)
                {
                    var isCapturedSuccess = await CapturePhoto();
                    if (!isCapturedSuccess)
                    {
                        return;
                    }
                }
                // RequestType moves from ValidatingData to ClockIn only after validation and photo
                // capture have passed.
                RequestType = MobileTimeClockRequestType.ClockIn;
                // The site from the validation result supplies the signature flag, distance
                // threshold and site coordinates for the new entry.
                await RequestClockIn(SelectedTimeClockDateTime, signatureByteArray, PhotoByteArray, timeClockValidationResult.Site);
                isSuccess = true;
            }
            catch (GalbeRio.Client.BaseHttpClient.APIVersion1.ApiValidationException exception)
            {
                // A version 1 validation error shows its numeric code and leaves isSuccess null,
                // so no success message follows.
                await _dialogService.ShowFailedDisplayAlertView(string.Format(Constants.ALERTVIEW_ERROR_CODE_FAILED_MESSAGE, exception.ErrorCode.ToString()));
            }
            catch (NoInternetException e)
            {
                // A lost connection is reported without error tracking, and isSuccess stays null.
                await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE, Constants.ALERTVIEW_OK);
            }
            catch (Exception e)
            {
                isSuccess = false;
                // Records the exception with the validated site when one was reached, plus the
                // method name for context.
                MobileTimeClockUtility.TrackError(e, timeClockValidationResult?.Site, EmployeeScheduleShift, nameof(ManagerTimeClockViewModel) + "." + nameof(ManagerClockInCommand));
                await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_FAILED_MESSAGE, Constants.ALERTVIEW_OK);
            }
            finally
            {
                // Because each return in try still runs finally, this check is what keeps
                // validation failures from showing the success message.
                if (isSuccess != null && isSuccess == true)
                {
                    await ManagerTimeClockSuccessAction(Constants.ALERTVIEW_SUCCESS_CLOCKIN_MESSAGE);
                }

                // Runs on every exit path, including the early returns, so the screen never stays
                // busy.
                IsBusy = false;
            }
        });

        /// <summary>
        /// The busy check is made here, before the request is routed to one of the two clock-out
        /// commands.
        /// </summary>
        public ICommand ClockOutCommand => new Command(() =>
        {
            if (IsBusy)
            {
                return;
            }
            // With no schedule the shift is unscheduled and is closed against the timesheet
            // entry's own position.
            if (ManagerTimeClockContext?.EmployeeSchedule == null)
            {
                ManagerUnscheduledShiftClockOutCommand?.Execute(null);
            }
            else
            {
                ManagerPublishedShiftClockOutCommand?.Execute(null);
            }
        });

        /// <summary>
        /// Clock-out for a shift that has a published schedule, which supplies the position and the
        /// shift times.
        /// </summary>
        public ICommand ManagerPublishedShiftClockOutCommand => new Command(async () =>
        {
            bool? isSuccess = null;
            // Set only when the server reports the virtual account setup error, which still counts
            // as a clock-out success.
            bool hasInvalidVirtualAccountSetup = false;
            IsBusy = true;
            RequestType = MobileTimeClockRequestType.ValidatingData;
            TimeClockValidationResult timeClockValidationResult = null;
            CurrentPosition = CachedData.Instance.MobilePositionGPS;
            try
            {
                var signatureByteArray = await SignatureFromStream();
                // The customer signature delegate is optional; when none is assigned, validation
                // and the request get null.
                var customerSignatureByteArray = CustomerSignatureFromStream == null ? null : await CustomerSignatureFromStream();
                // The schedule's PositionId selects the site whose settings the validator and the
                // clock-out request use.
                var scheduleShiftPosition = await _locationService.GetMobileTimeClockPosition(ManagerTimeClockContext.EmployeeSchedule.PositionId);
                MobileTimeClockValidator mobileTimeClockValidator = new MobileTimeClockValidator();
                // The validator gets the approval flag, customer name and customer signature as
                // well, so approval-mode rules are checked before anything is sent.
                timeClockValidationResult = await mobileTimeClockValidator.ValidateManagerPublishedShiftClockOut(SelectedTimeClockDateTime, ManagerTimeClockContext.TimeSheetEntry, ManagerTimeClockContext.EmployeeSchedule, scheduleShiftPosition, signatureByteArray, IsManagerClockOutApproval, CustomerName, customerSignatureByteArray, TimeSheetNoteString);
                switch (timeClockValidationResult.ResultCode)
                {
                    case TimeClockValidationResultCode.EmployeeScheduleShiftNull:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.ClockOutDateTimeIsLessThanShitStartTime:
                        // The alert names the scheduled start time, formatted with the default
                        // time format, so the manager can see the earliest allowed clock-out.
                        string message = string.Format(Constants.ALERTVIEW_CLOCKOUT_BEFORE_START_SHIFT_TIME_MESSAGE, ManagerTimeClockContext.EmployeeSchedule.StartTime.ToString(Constants.DEFAULT_TIME_FORMAT));
                        await _dialogService.ShowFailedDisplayAlertView(message);
                        return;
                    case TimeClockValidationResultCode.SiteIsNull:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.SignatureRequired:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_SIGNATURE_REQUIRED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.TimeSheetNoteRequired:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMECLOCK_MANAGER_CLOCKIN_NO_TIMESHEETNOTE_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.TimeSheetEntryNull:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.TimeClockEntryNull:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.ClockOutDateTimeIsLessThanClockInTime:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_CLOCKOUT_BEFORE_CLOCK_IN_TIME_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.CustomIDAnswersRequired:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_CUSTOM_ID_REQUIRED_MESSAGE);
                        return;
                }

                if (CachedData.Instance.CompanyConfig.MobilePhotoCaptureEnabled)
                {
                    var isCapturedSuccess = await CapturePhoto();
                    if (!isCapturedSuccess)
                    {
                        return;
                    }
                }
                RequestType = MobileTimeClockRequestType.ClockOut;
                // The schedule's start and end are passed so that every closed entry gets the
                // shift range in PSDetails.
                var timeClockEntryId = await RequestManagerClockOut(SelectedTimeClockDateTime, timeClockValidationResult.Site, ManagerTimeClockContext.EmployeeSchedule?.StartTime, ManagerTimeClockContext.EmployeeSchedule?.EndTime, signatureByteArray, customerSignatureByteArray, PhotoByteArray);
                // The returned id is 0 when no Work entry came back from the update, and then
                // the wage advance is skipped.
                if (timeClockEntryId != 0)
                {
                    // The wage advancement setting is read from company config on each clock-out,
                    // and funds are added only when it exists and reads as true.
                    var wageAdvancementSetting = await _companyService.GetCompanyConfig("EnableWageAdvancement");
                    if (wageAdvancementSetting != null && wageAdvancementSetting.ToBooleanValue())
                    {
                        await _wageAdvancementService.AddFundWithTimeClockEntryId(timeClockEntryId);
                    }
                }
                isSuccess = true;
            }
            catch (GalbeRio.Client.BaseHttpClient.APIVersion1.ApiValidationException exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(string.Format(Constants.ALERTVIEW_ERROR_CODE_FAILED_MESSAGE, exception.ErrorCode.ToString()));
            }
            catch (GalbeRio.Client.BaseHttpClient.APIVersion2.ApiValidationException exception)
            {
                // This one error code is treated as success: the finally block shows the clock-out
                // message with the virtual account notice added. Any other code shows the server's
                // first message and returns with isSuccess still null.
                if (exception.GetFirstErrorCode() == GalbeRio.Client.BaseHttpClient.APIVersion2.ErrorCode.InvalidVirtualAccountSetup)
                {
                    hasInvalidVirtualAccountSetup = true;
                    isSuccess = true;
                }
                else
                {
                    await _dialogService.ShowFailedDisplayAlertView(exception.GetFirstErrorMessage());
                    return;
                }
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE, Constants.ALERTVIEW_OK);
            }
            catch (Exception e)
            {
                // Only this unexpected-error path sets isSuccess to false and sends the error to
                // tracking.
                isSuccess = false;
                MobileTimeClockUtility.TrackError(e, timeClockValidationResult?.Site, EmployeeScheduleShift, nameof(ManagerTimeClockViewModel) + "." + nameof(ManagerPublishedShiftClockOutCommand));
                await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_FAILED_MESSAGE, Constants.ALERTVIEW_OK);
            }
            finally
            {
                if (isSuccess != null && isSuccess == true)
                {
                    // Starts from the normal clock-out text; the notice is appended after a space
                    // only in the virtual account case.
                    var successMessage = Constants.ALERTVIEW_SUCCESS_CLOCKOUT_MESSAGE;
                    if (hasInvalidVirtualAccountSetup)
                    {
                        successMessage += $" {Constants.ALERTVIEW_TIMECLOCK_HAS_INVALID_VIRTUAL_ACCOUNT_SETUP_MESSAGE}";
                    }
                    await ManagerTimeClockSuccessAction(successMessage);
                }

                IsBusy = false;
            }
        });

        /// <summary>
        /// Clock-out for an unscheduled shift; the position and start time come from the timesheet
        /// entry instead of a schedule.
        /// </summary>
        public ICommand ManagerUnscheduledShiftClockOutCommand => new Command(async () =>
        {
            bool? isSuccess = null;
            bool hasInvalidVirtualAccountSetup = false;
            IsBusy = true;
            RequestType = MobileTimeClockRequestType.ValidatingData;
            TimeClockValidationResult timeClockValidationResult = null;
            CurrentPosition = CachedData.Instance.MobilePositionGPS;
            try
            {
                var signatureByteArray = await SignatureFromStream();
                var customerSignatureByteArray = CustomerSignatureFromStream == null ? null : await CustomerSignatureFromStream();
                // PositionId is nullable here; when it has no value, .Value throws, and the
                // general catch reports a failed clock-out.
                var scheduleShiftPosition = await _locationService.GetMobileTimeClockPosition(ManagerTimeClockContext.TimeSheetEntry.PositionId.Value);
                MobileTimeClockValidator mobileTimeClockValidator = new MobileTimeClockValidator();
                // The same checks as the published path run without a schedule argument.
                timeClockValidationResult = await mobileTimeClockValidator.ValidateManagerUnscheduledShiftClockOut(SelectedTimeClockDateTime, ManagerTimeClockContext.TimeSheetEntry, scheduleShiftPosition, signatureByteArray, IsManagerClockOutApproval, CustomerName, customerSignatureByteArray, TimeSheetNoteString);
                switch (timeClockValidationResult.ResultCode)
                {
                    case TimeClockValidationResultCode.EmployeeScheduleShiftNull:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.ClockOutDateTimeIsLessThanShitStartTime:
                        // The alert names the timesheet entry's start time, since there is no
                        // schedule to read it from.
                        string message = string.Format(Constants.ALERTVIEW_CLOCKOUT_BEFORE_START_SHIFT_TIME_MESSAGE, ManagerTimeClockContext.TimeSheetEntry.StartTime.ToString(Constants.DEFAULT_TIME_FORMAT));
                        await _dialogService.ShowFailedDisplayAlertView(message);
                        return;
                    case TimeClockValidationResultCode.SiteIsNull:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.SignatureRequired:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_SIGNATURE_REQUIRED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.TimeSheetNoteRequired:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMECLOCK_MANAGER_CLOCKIN_NO_TIMESHEETNOTE_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.TimeSheetEntryNull:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.TimeClockEntryNull:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.ClockOutDateTimeIsLessThanClockInTime:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_CLOCKOUT_BEFORE_CLOCK_IN_TIME_MESSAGE);
                        return;
                    case TimeClockValidationResultCode.CustomIDAnswersRequired:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_CUSTOM_ID_REQUIRED_MESSAGE);
                        return;
                }

                if (CachedData.Instance.CompanyConfig.MobilePhotoCaptureEnabled)
                {
                    var isCapturedSuccess = await CapturePhoto();
                    if (!isCapturedSuccess)
                    {
                        return;
                    }
                }
                RequestType = MobileTimeClockRequestType.ClockOut;
                // When this runs through ClockOutCommand the schedule is null, so both shift times
                // are null and PSDetails is not set on the entries.
                var timeClockEntryId = await RequestManagerClockOut(SelectedTimeClockDateTime, timeClockValidationResult.Site, ManagerTimeClockContext.EmployeeSchedule?.StartTime, ManagerTimeClockContext.EmployeeSchedule?.EndTime, signatureByteArray, customerSignatureByteArray, PhotoByteArray);
                // An id of 0 means the updated timesheet had no Work entry, and then the wage
                // advance step is skipped.
                if (timeClockEntryId != 0)
                {
                    var wageAdvancementSetting = await _companyService.GetCompanyConfig("EnableWageAdvancement");
                    if (wageAdvancementSetting != null && wageAdvancementSetting.ToBooleanValue())
                    {
                        await _wageAdvancementService.AddFundWithTimeClockEntryId(timeClockEntryId);
                    }
                }
                isSuccess = true;
            }
            catch (GalbeRio.Client.BaseHttpClient.APIVersion1.ApiValidationException exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(string.Format(Constants.ALERTVIEW_ERROR_CODE_FAILED_MESSAGE, exception.ErrorCode.ToString()));
            }
            catch (GalbeRio.Client.BaseHttpClient.APIVersion2.ApiValidationException exception)
            {
                // Same handling as the published path: the virtual account error still counts as a
                // successful clock-out, and other codes stop with the server's message.
                if (exception.GetFirstErrorCode() == GalbeRio.Client.BaseHttpClient.APIVersion2.ErrorCode.InvalidVirtualAccountSetup)
                {
                    hasInvalidVirtualAccountSetup = true;
                    isSuccess = true;
                }
                else
                {
                    await _dialogService.ShowFailedDisplayAlertView(exception.GetFirstErrorMessage());
                    return;
                }
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE, Constants.ALERTVIEW_OK);
            }
            catch (Exception e)
            {
                isSuccess = false;
                MobileTimeClockUtility.TrackError(e, timeClockValidationResult?.Site, EmployeeScheduleShift, nameof(ManagerTimeClockViewModel) + "." + nameof(ManagerUnscheduledShiftClockOutCommand));
                await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_FAILED_MESSAGE, Constants.ALERTVIEW_OK);
            }
            finally
            {
                if (isSuccess != null && isSuccess == true)
                {
                    var successMessage = Constants.ALERTVIEW_SUCCESS_CLOCKOUT_MESSAGE;
                    if (hasInvalidVirtualAccountSetup)
                    {
                        successMessage += $" {Constants.ALERTVIEW_TIMECLOCK_HAS_INVALID_VIRTUAL_ACCOUNT_SETUP_MESSAGE}";
                    }
                    await ManagerTimeClockSuccessAction(successMessage);
                }

                IsBusy = false;
            }
        });

        /// <summary>
        /// Builds and sends a single new Work entry for the scheduled employee, stamped with the
        /// chosen time, the device's GPS fix, and the site and company settings.
        /// </summary>
        private async Task RequestClockIn(DateTime clockInDateTime, byte[] signatureByteArray, byte[] photoByteArray, PositionModel site)
        {
            // A note object is always attached, whatever TimeSheetNoteString holds, and it records
            // the signed-in manager as its author.
            var timeSheetNote = new TimeSheetNote
            {
                Source = TimeSheetNoteSource.MobileTimeClockManagerClockIn,
                Note = TimeSheetNoteString,
                CreatedBy = UserDefaultsManager.CurrentUserEmployeeId
            };

            // Position, location, published shift and employee all come from the schedule, and
            // EmployeeId must have a value. TimeIn is rebuilt from its parts to drop sub-second
            // precision, so 09:15:42.731 is sent as 09:15:42.
            var addClockEntryDto = new AddClockEntryDto
            {
                PositionId = ManagerTimeClockContext.EmployeeSchedule.PositionId,
                LocationId = ManagerTimeClockContext.EmployeeSchedule.LocationId,
                PublishedShiftId = ManagerTimeClockContext.EmployeeSchedule.PublishedShiftId,
                TimeSheetNote = timeSheetNote,
                CustomIDAnswers = CustomIDAnswers,
                Entry = new TimeClockEntryDto
                {
                    EmployeeId = ManagerTimeClockContext.EmployeeSchedule.EmployeeId.Value,
                    EntryType = TimeClockEntryType.Work,
                    InEnteredById = UserDefaultsManager.CurrentUserEmployeeId,
                    TimeIn = new DateTime(clockInDateTime.Year, clockInDateTime.Month, clockInDateTime.Day, clockInDateTime.Hour, clockInDateTime.Minute, clockInDateTime.Second),
                    InComment = Constants.TIMECLOCK_MANAGER_CLOCK_IN_COMMENT
                },
                Questions = Questions
            };

            // With no cached position, all four GPS fields are sent as null.
            addClockEntryDto.Entry.InLatitude = CurrentPosition?.Latitude;
            addClockEntryDto.Entry.InLongitude = CurrentPosition?.Longitude;
            // The cast truncates the accuracy, so a reading of 12.8 is sent as 12.
            addClockEntryDto.Entry.ErrorAccuracy = (int?)CurrentPosition?.Accuracy;
            addClockEntryDto.Entry.GPSTimeStamp = CurrentPosition?.Timestamp.LocalDateTime;
            var now = DateTime.Now;
            // Device time is cut to whole seconds in the same way as TimeIn.
            addClockEntryDto.Entry.DeviceTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
            addClockEntryDto.Entry.DeviceId = DependencyService.Get<IDeviceController>().GetIdentifier();
            // The signature flag, distance threshold and coordinates come from the validated site,
            // so the entry records the site settings that were in force at clock-in.
            addClockEntryDto.Entry.IsSignatureEnabled = site.IsSignatureTimeClockEnabled;
            addClockEntryDto.Entry.IsPhotoCaptureEnabled = CachedData.Instance.CompanyConfig.MobilePhotoCaptureEnabled;
            addClockEntryDto.Entry.SiteMaxDistanceThreshold = site.MobileTimeClockMaxDistance;
            addClockEntryDto.Entry.SiteLatitude = site.Latitude;
            addClockEntryDto.Entry.SiteLongitude = site.Longitude;
            // Records the scheduled shift as "start-end" in the day-month-year time format.
            addClockEntryDto.Entry.PSDetails =
                $"{ManagerTimeClockContext.EmployeeSchedule.StartTime.ToString(Constants.DEFAULT_DAY_MONTH_YEAR_TIME_FORMAT)}-{ManagerTimeClockContext.EmployeeSchedule.EndTime.ToString(Constants.DEFAULT_DAY_MONTH_YEAR_TIME_FORMAT)}";
            addClockEntryDto.Entry.IsPolicyDocumentEnabled = CachedData.Instance.CompanyConfig.EnablePolicyDocuments;
            addClockEntryDto.Entry.IsPolicyDocumentDisclaimerEnabled = CachedData.Instance.CompanyConfig.EnableDisclaimerOnMobileTimeClock;
            // The signature and photo bytes go to the service alongside the entry; the photo is
            // the one captured in the command, if any.
            await _timeClockService.AddTimeClockEntry(addClockEntryDto, signatureByteArray, photoByteArray);
        }

        /// <summary>
        /// Keeps the question panel for clock-in only; it is called from the context setter.
        /// </summary>
        private void SetQuestions()
        {
            // Questions is always set to the clock-in questions, even when the panel stays hidden.
            Questions = ManagerTimeClockContext.ClockInQuestions;
            // In the clock-out or approval state the panel is hidden regardless of how many
            // questions exist.
            if (IsClockOutButtonVisible || IsSubmitToManagerForApprovalButtonShown)
            {
                IsQuestionViewShown = false;
                return;
            }
            // Otherwise the panel shows only when at least one clock-in question exists.
            IsQuestionViewShown = ManagerTimeClockContext.ClockInQuestions.Any();
        }

        private bool _isQuestionViewShown;
        public bool IsQuestionViewShown
        {
            get => _isQuestionViewShown;
            set
            {
                _isQuestionViewShown = value;
                // Raises the change notification on every set, even when the value is unchanged.
                OnPropertyChanged(nameof(IsQuestionViewShown));
            }
        }

        /// <summary>
        /// Closes every open entry on the timesheet with the chosen time and the current device and
        /// site data, sends them in one update, and returns the first Work entry id from the
        /// result.
        /// </summary>
        private async Task<int> RequestManagerClockOut(DateTime clockOutDateTime, PositionModel scheduleShiftPosition, DateTime? shiftStartTime = null, DateTime? shiftEndTime = null, byte[] signatureByteArray = null, byte[] customerSignatureByteArray = null, byte[] photoByteArray = null)
        {
            // Selects every entry with no TimeOut, whatever its type, so open entries other than
            // Work are closed too.
            var timeClockEntryList = ManagerTimeClockContext
                .TimeSheetEntry
                .TimeClockEntries
                .Where(tce => tce.TimeOut == null)
                .ToList();
            // The entries are changed in place on the context's own objects before the service
            // call, so they keep these values even if the update throws.
            foreach (var tce in timeClockEntryList)
            {
                // The clock-out time is cut to whole seconds, matching how clock-in times are
                // sent.
                tce.TimeOut = new DateTime(clockOutDateTime.Year, clockOutDateTime.Month, clockOutDateTime.Day, clockOutDateTime.Hour, clockOutDateTime.Minute, clockOutDateTime.Second);
                tce.OutEnteredById = UserDefaultsManager.CurrentUserEmployeeId;
                tce.OutComment = Constants.TIMECLOCK_MANAGER_CLOCK_OUT_COMMENT;
                tce.isClockOutOffSite = false;
                tce.DeviceTimeOut = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                tce.OutLatitude = CurrentPosition?.Latitude;
                tce.OutLongitude = CurrentPosition?.Longitude;
                tce.ErrorAccuracy = (int?)CurrentPosition?.Accuracy;
                tce.GPSTimeStamp = CurrentPosition?.Timestamp.LocalDateTime;
                tce.DeviceTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                tce.DeviceId = DependencyService.Get<IDeviceController>().GetIdentifier();
                tce.OutComment = "Clocked out by manager/admin";
                // The approval flag and customer name come from the screen, so each closed entry
                // records whether the clock-out came through manager approval.
                tce.IsManagerApprovedClockOut = IsManagerClockOutApproval;
                tce.CustomerManagerName = CustomerName;
                // The signature flag, distance threshold and coordinates come from the position
                // looked up for this shift.
                tce.IsSignatureEnabled = scheduleShiftPosition.IsSignatureTimeClockEnabled;
                tce.IsPhotoCaptureEnabled = CachedData.Instance.CompanyConfig.MobilePhotoCaptureEnabled;
                tce.SiteMaxDistanceThreshold = scheduleShiftPosition.MobileTimeClockMaxDistance;
                tce.SiteLatitude = scheduleShiftPosition.Latitude;
                tce.SiteLongitude = scheduleShiftPosition.Longitude;
                tce.IsPolicyDocumentEnabled = CachedData.Instance.CompanyConfig.EnablePolicyDocuments;
                tce.IsPolicyDocumentDisclaimerEnabled = CachedData.Instance.CompanyConfig.EnableDisclaimerOnMobileTimeClock;
                // In the published path both shift times come from the same schedule and are
                // present together; the unscheduled path passes two nulls and skips this block.
                if (shiftStartTime.HasValue || shiftEndTime.HasValue)
                {
                    tce.PSDetails = $"{shiftStartTime.Value.ToString(Constants.DEFAULT_DAY_MONTH_YEAR_TIME_FORMAT)}-{shiftEndTime.Value.ToString(Constants.DEFAULT_DAY_MONTH_YEAR_TIME_FORMAT)}";
                }
            }

            // A customer note is sent only when its text is non-empty; otherwise null is passed.
            CustomerTimeClockNoteDTO customerTimeClockNoteDto = null;
            if (CustomerTimeShetNote.Length > 0)
            {
                customerTimeClockNoteDto = new CustomerTimeClockNoteDTO
                {
                    CustomerName = CustomerName,
                    Note = CustomerTimeShetNote,
                    Source = TimeSheetNoteSource.MobileTimeClockManagerClockOut
                };
            }            

            // One call sends all closed entries together with the manager's note, the customer
            // note and the three optional byte arrays.
            var timeSheetEntry = await _timeClockService.UpdateTimeClockEntry(timeClockEntryList, TimeSheetNoteString, customerTimeClockNoteDto, TimeSheetNoteSource.MobileTimeClockManagerClockOut, signatureByteArray, customerSignatureByteArray, photoByteArray);
            // Returns the id of the first Work entry in the updated timesheet, or 0 when there
            // is none.
            return timeSheetEntry.TimeClockEntries.Where(tce => tce.EntryType == TimeClockEntryType.Work).Select(tce => tce.Id).FirstOrDefault();
        }

        /// <summary>
        /// Shared by all three commands, and run only after a successful request.
        /// </summary>
        private async Task ManagerTimeClockSuccessAction(string message)
        {
            // Listeners are told before the alert appears, and the event carries null arguments.
            SuccessfulManagerTimeClockEventHandler?.Invoke(this, null);
            await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_SUCCESS_TITLE, message, Constants.ALERTVIEW_OK);
            // After the alert is dismissed, the page is closed on the main thread, but only while
            // it is still presented.
            if (IsPagePresent)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await ClosePage();
                });
            }
        }

        /// <summary>
        /// A public delegate field rather than an event, raised once per successful clock-in or
        /// clock-out.
        /// </summary>
        public EventHandler SuccessfulManagerTimeClockEventHandler;
    }
}
