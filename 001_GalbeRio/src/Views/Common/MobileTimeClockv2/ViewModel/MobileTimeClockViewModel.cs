/*
 * Drives the mobile time clock screen. It picks the shift the employee acts on, exposes the flags
 * that decide which buttons and panels show, and runs the clock-in, start-break, end-break and
 * clock-out flows. Each flow follows the same path: guard on IsBusy, look up the site position,
 * check device time against the site's local time, check GPS and distance when the site has
 * coordinates and a distance limit, log any anomaly with RequestAddMobileTimeClockLog, send the
 * entry through the time clock service, then show a result alert and close the modal page. The
 * flows share several pieces of state. The EmployeeScheduleShift setter chooses the question form
 * and the custom ID answers. CurrentPosition starts as the cached GPS reading and is replaced by a
 * fresh fix. RequestType tells the view which step is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Plugin.Geolocator;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models;
using GalbeRio.Client.Models.PatrolSites;
using GalbeRio.Client.Services;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Interfaces;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.Question;
using GalbeRio.Common.Models.WadgeAdvancement;
using GalbeRio.Common.Models.TimeClock;
using GalbeRio.CustomNavigationService;
using GalbeRio.Helpers;
using GalbeRio.UtilityClass;
using GalbeRio.Views.Common.MobileTimeClockv2.View;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Views.Common.WelfareCheck;
using GalbeRio.Common.Models.Runsheet;
using Device = Xamarin.Forms.Device;

namespace GalbeRio.Views.Common.MobileTimeClockv2.ViewModel
{
    public class MobileTimeClockViewModel : BaseMobileTimeClockViewModel
    {
        #region Private Variables
        /// <summary>
        /// Starts as an empty list, so the Count checks in the visibility getters work before the
        /// constructor assigns the real shifts.
        /// </summary>
        private List<EmployeeScheduleShift> _scheduleShifts = new List<EmployeeScheduleShift>();
        private List<Question> _companyQuestions = new List<Question>();
        private NavigationService _navigationService = new NavigationService();
        /// <summary>
        /// The shift the user acts on; null means nothing is selected yet, and every command
        /// returns early in that case.
        /// </summary>
        private EmployeeScheduleShift _employeeScheduleShift;
        private bool _isQuestionViewShow;
        /// <summary>
        /// Set from the view when the user taps the disclaimer; ClockInCommand refuses to continue
        /// while it is false and the disclaimer is shown, and RequestClockIn sends its value with
        /// the entry.
        /// </summary>
        private bool _hasRecognizedPolicyDocument;
        #endregion
        #region Public Properties
        public EventHandler ShowScheduleShiftsListEventHandler;
        public EventHandler<string> ShowPopUpMessage;
        /// <summary>
        /// Raised by ClockInCommand with a null sender and the site position id when policy
        /// documents must be read before the shift, after which the clock-in stops without sending
        /// anything.
        /// </summary>
        public EventHandler<int> ShowPolicyDocumentListEventHandler;
        private bool _isTesting;
        private IMobileTimeClockNavigation _mobileTimeClockNavigation;
        /// <summary>
        /// Both visibility flags read ScheduleShifts.Count, so replacing the list must raise their
        /// change notifications as well as its own.
        /// </summary>
        public List<EmployeeScheduleShift> ScheduleShifts
        {
            get { return this._scheduleShifts; }
            set
            {
                this._scheduleShifts = value;
                OnPropertyChanged(nameof(ScheduleShifts));
                OnPropertyChanged(nameof(IsShiftDetailsVisible));
                OnPropertyChanged(nameof(IsScheduleShiftSelectionVisbile));
            }
        }

        /// <summary>
        /// Selecting a shift changes every derived flag, so all of them are re-announced here. The
        /// setter also rebuilds the question form and the custom ID answers, which makes assigning
        /// this property the single point where selection side effects happen.
        /// </summary>
        public override EmployeeScheduleShift EmployeeScheduleShift
        {
            get { return this._employeeScheduleShift; }
            set
            {
                _employeeScheduleShift = value;
                OnPropertyChanged(nameof(EmployeeScheduleShift));
                OnPropertyChanged(nameof(IsShiftDetailsVisible));
                OnPropertyChanged(nameof(IsScheduleShiftSelectionVisbile));
                OnPropertyChanged(nameof(IsShiftContentsVisible));
                OnPropertyChanged(nameof(IsClockInButtonShown));
                OnPropertyChanged(nameof(IsClockOutButtonShown));
                OnPropertyChanged(nameof(IsBreakDetailsVisible));
                OnPropertyChanged(nameof(IsStartBreakButtonVisible));
                OnPropertyChanged(nameof(IsEndBreakButtonVisible));
                // The Covid form takes priority. The custom question form is tried only when the
                // Covid form declines, so at most one of them sets Questions for this selection.
                if (!ShowCovidQuestionForm())
                {
                    ShowCustomQuestionForm();
                }

                // Answers from a previously selected shift are discarded first. For a shift
                // without a published schedule (an unscheduled one) the list stays empty, which
                // makes the custom ID check in ClockInCommand a no-op.
                CustomIDAnswers = new List<CustomIDAnswer>();
                if (_employeeScheduleShift != null && EmployeeScheduleShift.EmployeeSchedule != null)
                    SetCustomID();
            }
        }

        public bool IsShiftContentsVisible
        {
            get { return EmployeeScheduleShift != null; }
        }

        /// <summary>
        /// True with exactly one shift even before selection; for example, a list of one shift and
        /// no selection still shows details. The constructor auto-selects in that case anyway.
        /// </summary>
        public bool IsShiftDetailsVisible
        {
            get { return ScheduleShifts.Count == 1 || EmployeeScheduleShift != null; }
        }

        /// <summary>
        /// The picker shows only when there is a real choice, meaning two or more shifts and none
        /// picked yet; it hides as soon as a shift is selected.
        /// </summary>
        public bool IsScheduleShiftSelectionVisbile
        {
            get { return ScheduleShifts.Count > 1 && EmployeeScheduleShift == null; }
        }

        /// <summary>
        /// Break details need three things: a selected shift, the company break setting turned on,
        /// and a shift that is already clocked in. A shift still waiting for clock-in
        /// (PublishedShiftClockIn) never shows them.
        /// </summary>
        public bool IsBreakDetailsVisible
        {
            get
            {
                if (EmployeeScheduleShift == null)
                    return false;
                if (!CachedData.Instance.CompanyConfig.EnableTimeclockShiftBreaks)
                    return false;
                return EmployeeScheduleShift.EmployeeScheduleType != EmployeeScheduleType.PublishedShiftClockIn;
            }
        }

        /// <summary>
        /// Breaks can start only from a running shift, either a published shift awaiting clock-out
        /// or an open unscheduled shift. A shift already on break shows the end-break button
        /// instead.
        /// </summary>
        public bool IsStartBreakButtonVisible
        {
            get
            {
                if (EmployeeScheduleShift == null)
                    return false;
                return EmployeeScheduleShift.EmployeeScheduleType == EmployeeScheduleType.PublishedShiftClockOut ||
                       EmployeeScheduleShift.EmployeeScheduleType == EmployeeScheduleType.CloseUnscheduleShift;
            }
        }

        /// <summary>
        /// Visible only while the selected shift is on break. This flag and
        /// IsStartBreakButtonVisible can never both be true, because each checks for different
        /// schedule types.
        /// </summary>
        public bool IsEndBreakButtonVisible
        {
            get
            {
                if (EmployeeScheduleShift == null)
                    return false;
                return EmployeeScheduleShift.EmployeeScheduleType == EmployeeScheduleType.OnBreak;
            }
        }

        /// <summary>
        /// The clock-in button shows only for a shift whose type says it still awaits clock-in.
        /// </summary>
        public bool IsClockInButtonShown
        {
            get
            {
                return IsShiftContentsVisible &&
                       EmployeeScheduleShift.EmployeeScheduleType == EmployeeScheduleType.PublishedShiftClockIn;
            }
        }

        /// <summary>
        /// The company must turn on both policy documents and the time clock disclaimer; either
        /// switch off hides the disclaimer and lifts the tap requirement in ClockInCommand.
        /// </summary>
        public bool IsPolicyDocumentDisclaimerShown
        {
            get
            {
                return CachedData.Instance.CompanyConfig.EnableDisclaimerOnMobileTimeClock && IsPolicyDocumentEnabled;
            }
        }

        /// <summary>
        /// The clock-out button and the manager-approval button are mutually exclusive: whenever
        /// approval is shown, this returns false so the view offers only the approval path.
        /// </summary>
        public bool IsClockOutButtonShown
        {
            get
            {
                if (EmployeeScheduleShift == null)
                    return false;
                if (IsSubmitToManagerForApprovalButtonShown)
                    return false;
                // The shift is known to be non-null at this point, so IsShiftContentsVisible is
                // true and the condition reduces to any of the three running types: awaiting
                // clock-out, on break, or an open unscheduled shift.
                if (IsShiftContentsVisible && EmployeeScheduleShift.EmployeeScheduleType == EmployeeScheduleType.PublishedShiftClockOut || EmployeeScheduleShift.EmployeeScheduleType == EmployeeScheduleType.OnBreak ||
               EmployeeScheduleShift.EmployeeScheduleType == EmployeeScheduleType.CloseUnscheduleShift)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Overrides the base flag that the clock-out methods also read to decide whether a photo
        /// must be captured.
        /// </summary>
        public override bool IsSubmitToManagerForApprovalButtonShown
        {
            get
            {
                if (EmployeeScheduleShift == null)
                    return false;

                bool ClockOutConditions = (IsShiftContentsVisible && EmployeeScheduleShift.EmployeeScheduleType == EmployeeScheduleType.PublishedShiftClockOut ||
                    EmployeeScheduleShift.EmployeeScheduleType == EmployeeScheduleType.OnBreak ||
                    EmployeeScheduleShift.EmployeeScheduleType == EmployeeScheduleType.CloseUnscheduleShift);
                // A published shift carries the manager sign-off flag on its schedule, while an
                // unscheduled shift has no schedule, so the flag comes from its timesheet entry
                // instead.
                var isManagerSignOffEnabled = EmployeeScheduleShift.EmployeeSchedule == null
                    ? EmployeeScheduleShift.TimeSheetEntry.IsManagerSignOffEnabled
                    : EmployeeScheduleShift.EmployeeSchedule.IsManagerSignOffEnabled;

                // All three must hold. For example, a running shift with sign-off enabled still
                // hides the approval button when the company customer-sign setting is off.
                return CachedData.Instance.CompanyConfig.EnableCustomerSignOnClockOff && isManagerSignOffEnabled && ClockOutConditions;
            }
        }

        /// <summary>
        /// Starting an unscheduled shift is offered when nothing is selected, or when the selected
        /// shift has not been clocked into yet. A running or on-break shift hides it.
        /// </summary>
        public bool IsUnscheduleShiftButtonVisible
        {
            get
            {
                return CachedData.Instance.CompanyConfig.UnScheduleShiftEnabled &&
                       (EmployeeScheduleShift == null || EmployeeScheduleShift.EmployeeScheduleType == EmployeeScheduleType.PublishedShiftClockIn);
            }
        }

        public List<Question> CompanyQuestions
        {
            get { return _companyQuestions; }
            set
            {
                _companyQuestions = value;
                OnPropertyChanged(nameof(CompanyQuestions));
            }
        }

        public bool IsQuestionViewShow
        {
            get { return this._isQuestionViewShow; }
            set
            {
                this._isQuestionViewShow = value;
                OnPropertyChanged(nameof(IsQuestionViewShow));
            }
        }

        public bool HasRecognizedPolicyDocument
        {
            get { return this._hasRecognizedPolicyDocument; }
            set
            {
                this._hasRecognizedPolicyDocument = value;
                OnPropertyChanged(nameof(HasRecognizedPolicyDocument));
            }
        }

        public bool IsPolicyDocumentEnabled
        {
            get { return CachedData.Instance.CompanyConfig.EnablePolicyDocuments; }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// A new Command is built on every read of the getter; selection is ignored with zero or
        /// one shift, because the constructor or RequestTimeClockDetails already auto-selected the
        /// single shift.
        /// </summary>
        public ICommand SelectShiftcommand
        {
            get
            {
                return new Command((item) =>
                {
                    if (ScheduleShifts.Count <= 1)
                        return;
                    // The `as` cast yields null for an item of any other type, and assigning null
                    // clears the current selection through the setter.
                    EmployeeScheduleShift = item as EmployeeScheduleShift;
                });
            }
        }

        /// <summary>
        /// Reloads shifts from the server through RequestTimeClockDetails, which may replace
        /// ScheduleShifts and auto-select a single shift.
        /// </summary>
        public ICommand LoadTimeClockDetailsCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await RequestTimeClockDetails();
                });
            }
        }

        /// <summary>
        /// Opening the shift list makes sense only with two or more shifts; with one or none the
        /// command does nothing.
        /// </summary>
        public ICommand ShowScheduleShiftListCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (ScheduleShifts.Count <= 1)
                        return;
                    await _mobileTimeClockNavigation.NavigateToScheduleListPage(ScheduleShifts);
                });
            }
        }
        /// <summary>
        /// Used only by the published-shift clock-out, to find and end an active runsheet session
        /// before the clock-out is sent.
        /// </summary>
        private readonly IRunsheetService _runsheetService;
        /// <summary>
        /// Used by the published-shift clock-out to find the last patrol activity and end an open
        /// patrol.
        /// </summary>
        private readonly IPatrolActivityService _patrolActivityService;
        /// <summary>
        /// Validation runs in a fixed order, and any failed step alerts and returns. The order is:
        /// shift end time, custom ID answers, site lookup, device time, then GPS enabled, mock
        /// location, fresh fix and distance (when the site has coordinates), then early clock-in
        /// choice, signature, disclaimer, photo and pending policy documents. Only after all of
        /// these is RequestClockIn called.
        /// </summary>
        public ICommand ClockInCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Rejects a second tap while a flow is running. Every exit path below passes
                    // through the finally block, which clears IsBusy again.
                    if (IsBusy)
                        return;

                    // Three states: null means the command stopped on a validation step and the
                    // finally block shows nothing extra, true means the entry was sent, and false
                    // means an unexpected exception occurred.
                    bool? isSuccess = null;
                    IsBusy = true;
                    RequestType = MobileTimeClockRequestType.ValidatingData;
                    TimeClockOffSiteType timeClockOffSiteType = TimeClockOffSiteType.None;
                    PositionModel scheduleShiftPosition = null;

                    try
                    {
                        if (EmployeeScheduleShift == null)
                        {
                            return;
                        }

                        var currentDateTime = DateTime.Now;
                        // Drops the fractional second; for example, 09:15:42.837 becomes 09:15:42.
                        // The constructor leaves the DateTime Kind unspecified.
                        DateTime timeIn = new DateTime(currentDateTime.Year, currentDateTime.Month, currentDateTime.Day, currentDateTime.Hour, currentDateTime.Minute, currentDateTime.Second);
                        // Clock-in is refused once the published shift has ended. For example, a
                        // shift ending at 17:00 rejects a tap at 17:00:01 but accepts one at
                        // exactly 17:00:00. This path reads the published schedule directly.
                        if (timeIn > EmployeeScheduleShift.EmployeeSchedule.EndTime)
                        {
                            await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_TIMECLOCK_TIMEIN_GREATERTHAN_PUBLISHEDSHIFT_ENDTIME_MESSAGE, Constants.ALERTVIEW_OK, false);
                            return;
                        }

                        // SetCustomID fills one answer per enabled custom ID with an empty string,
                        // so any answer still of length zero means the user left that field blank.
                        if (CustomIDAnswers.Count > 0)
                        {
                            var answerRequired = CustomIDAnswers.Where(c => c.Answer.Length == 0).ToList();
                            if (answerRequired.Count > 0)
                            {
                                var requiredFieldsList = answerRequired.Select(a => a.Value).ToList();
                                string messageToDisplay = $"{string.Join(", ", requiredFieldsList)} {Constants.ALERTVIEW_TIMECLOCK_CUSTOMID_ANSWER_REQUIRED_MESSAGE}";
                                // With one blank field the text is "Badge " plus the single-field
                                // message; with the fields Badge, Radio and Key it becomes "Badge
                                // and Radio and Key " plus the multiple-field message.
                                if (requiredFieldsList.Count > 1)
                                    messageToDisplay = $"{string.Join(" and ", requiredFieldsList)} {Constants.ALERTVIEW_TIMECLOCK_MULTIPLE_CUSTOMID_ANSWER_REQUIRED_MESSAGE}";
                                await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, messageToDisplay, Constants.ALERTVIEW_OK, false);
                                return;

                            }
                        }

                        // The cached reading is used whenever the site skips GPS checks. It is
                        // also the position used by the device-time log below, which runs before
                        // any fresh fix is taken.
                        CurrentPosition = CachedData.Instance.MobilePositionGPS;
                        bool usedPublishedShiftStartTime = false;

                        RequestType = MobileTimeClockRequestType.GettingSiteInformation;
                        // The position record carries the site coordinates, the distance limit,
                        // the site local time and the signature setting. A null result ends the
                        // command with a generic failure alert.
                        scheduleShiftPosition = await _locationService.GetMobileTimeClockPosition(EmployeeScheduleShift.EmployeeSchedule.PositionId);
                        if (scheduleShiftPosition == null)
                        {
                            await _dialogService.ShowDisplayAlertView(
                                Constants.ALERTVIEW_FAILED_TITLE,
                                Constants.ALERTVIEW_FAILED_MESSAGE,
                                Constants.ALERTVIEW_OK,
                                false);
                            return;
                        }
                        // The device clock can be checked only when the server supplied a local
                        // time for the site. A mismatch is logged with the clock-in action type
                        // and stops the clock-in.
                        if (scheduleShiftPosition.LocalTime != null)
                        {
                            if (MobileTimeClockUtility.IsDeviceTimeTampered((DateTime)scheduleShiftPosition.LocalTime))
                            {
                                var timeClockArguments =
                                    MobileTimeClockUtility.GenerateDeviceTamperedArguments(scheduleShiftPosition);
                                await RequestAddMobileTimeClockLog(MobileTimeClockLogType.DeviceTimeTampered, MobileTimeClockActionType.ClockIn,
                                    EmployeeScheduleShift.EmployeeSchedule.LocationId, scheduleShiftPosition, timeClockArguments);
                                await this._dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_TIMECLOCK_DEVICE_TIME_TAMPERED_MESSAGE, Constants.ALERTVIEW_OK, false);
                                return;
                            }
                        }
                        // A site with a zero longitude, a zero latitude or no distance limit skips
                        // every GPS check. For example, a position at latitude 0 is never
                        // range-checked, and RequestClockIn then records no in-coordinates.
                        bool isSiteValidForCheckingPosition = scheduleShiftPosition.Longitude != 0 && scheduleShiftPosition.Latitude != 0 && scheduleShiftPosition.MobileTimeClockMaxDistance != null;
                        if (isSiteValidForCheckingPosition)
                        {
                            RequestType = MobileTimeClockRequestType.GettingUserLocationPermission;
                            // RequestType is updated before each step so the view can tell the
                            // user what is being waited on.
                            if (!await _geolocatorManager.IsGPSEnabledAsync())
                            {
                                await _dialogService.ShowDisplayAlertView(
                                    Constants.ALERTVIEW_FAILED_TITLE,
                                    Constants.ALERTVIEW_TIMECLOCK_NEEDS_GPS_MESSAGE,
                                    Constants.ALERTVIEW_OK,
                                    false);
                                return;
                            }

                            RequestType = MobileTimeClockRequestType.GettingUserLocation;
                            // A mock location is logged against the schedule's location, tracked
                            // in analytics with the user's email, and shown as a failure; the
                            // clock-in is not sent.
                            if (await _geolocatorManager.IsUsingMockLocation())
                            {
                                await RequestAddMobileTimeClockLog(MobileTimeClockLogType.MockLocation,
                                    MobileTimeClockActionType.ClockIn, EmployeeScheduleShift.EmployeeSchedule.LocationId,
                                    scheduleShiftPosition, null);
                                Microsoft.AppCenter.Analytics.Analytics.TrackEvent(
                                       Constants.ANALYTICS_MOBILETIMECLOCK_ISMOCKLOCATION_KEY, new Dictionary<string, string>() {
                                   { "Employee Email", UserDefaultsManager.CurrentUserEmail }});
                                await this._dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_TIMECLOCK_MOCK_LOCATION_DETECTED_MESSAGE, Constants.ALERTVIEW_OK, false);
                                return;
                            }

                            // GPSRefreshCounter is handed to the refetch utility along with the
                            // two prompt texts it shows while retrying a low-accuracy reading.
                            GPSRefetch gpsRefetch = await GPSRefetchUtility.GetGPSLocation(this._dialogService, GPSRefreshCounter, "Your location reading is too inaccurate. Do you want to proceed on saving using this location? Choosing 'No' will result to unsaved Timeclock. ", "({0} of 3) Your location reading is too inaccurate to record a timeclock.");

                            // NoGPSRecord, Failed and a declined low-accuracy prompt all end the command
                            // silently. The refetch utility has already shown whatever the user
                            // needed to see.
                            if (gpsRefetch.GPSStatus == GPSStatusEnum.Failed ||
                                gpsRefetch.GPSStatus == GPSStatusEnum.UserChooseNotToProceed || gpsRefetch.GPSStatus == GPSStatusEnum.NoGPSRecord)
                            {
                                return;
                            }

                            // The fresh fix replaces the cached one, so RequestClockIn records the
                            // position that was range-checked.
                            CurrentPosition = gpsRefetch.Position;

                            // The status can pass the check above while the position is still
                            // null, so the missing fix is reported separately as a need for higher
                            // accuracy.
                            if (CurrentPosition == null)
                            {
                                await this._dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_TIMECLOCK_NEEDS_HIGH_GPS_ACCURACY_MESSAGE, Constants.ALERTVIEW_OK, false);
                                return;
                            }

                            // The distance test uses the site position and the fresh fix; the
                            // limit comes from MobileTimeClockMaxDistance on the site.
                            bool isLocationWithinTheRange = MobileTimeClockUtility.IsDistanceWithinTheRange(scheduleShiftPosition, CurrentPosition);
                            if (!isLocationWithinTheRange)
                            {
                                bool hasTimeClockLogs = true;
                                timeClockOffSiteType = MobileTimeClockUtility.GetTimeClockOffSiteType(scheduleShiftPosition, CurrentPosition);
                                // An out-of-range reading takes one of two paths. If the utility
                                // classifies it as an off-site type, the user is asked to confirm:
                                // Yes continues with that off-site type recorded on the entry, and
                                // No ends the command. If it classifies as None, the attempt is
                                // logged as out of range and refused.
                                if (timeClockOffSiteType != TimeClockOffSiteType.None)
                                {
                                    hasTimeClockLogs = false;
                                    if (!await this._dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_TIMECLOCK_OFFSITE_TITLE, Constants.ALERTVIEW_TIMECLOCK_OFFSITE_CLOCKIN_MESSAGE, Constants.ALERTVIEW_YES, Constants.ALERTVIEW_NO, false))
                                        return;
                                }

                                // This branch runs only when the off-site type is None. It sends
                                // the distance details from GenerateOutOfRangeArguments to the
                                // log, tracks the failure and stops.
                                if (hasTimeClockLogs)
                                {
                                    var timeClockArguments = GenerateOutOfRangeArguments(scheduleShiftPosition);
                                    await RequestAddMobileTimeClockLog(MobileTimeClockLogType.OutOfRange,
                                        MobileTimeClockActionType.ClockIn,
                                        EmployeeScheduleShift.EmployeeSchedule.LocationId, scheduleShiftPosition, timeClockArguments);
                                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent(
                                       Constants.ANALYTICS_MOBILETIMECLOCK_OUTOFRANGE_FAILED_KEY, new Dictionary<string, string>() {
                                   { "Employee Email", UserDefaultsManager.CurrentUserEmail }});
                                    await this._dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE,
                                        Constants.ALERTVIEW_TIMECLOCK_OUTOFRANGE_CLOCKIN_MESSAGE, Constants.ALERTVIEW_OK, false);
                                    return;
                                }

                            }
                        }

                        RequestType = MobileTimeClockRequestType.ValidatingData;
                        // An early clock-in asks the user which time to record. For example, with
                        // a shift start of 09:00 and a tap at 08:40, the action sheet offers both
                        // texts plus Cancel.
                        if (EmployeeScheduleShift.EmployeeSchedule.StartTime > DateTime.Now)
                        {
                            string startTime = Utils.GetTimeDisplayText(EmployeeScheduleShift.EmployeeSchedule.StartTime);
                            string currentTime = Utils.GetTimeDisplayText(DateTime.Now);
                            string message = string.Format(Constants.ALERTVIEW_TIMECLOCK_EARLY_CLOCKIN_MESSAGE,
                                                       UserDefaultsManager.CurrentUserFullName,
                                                       startTime,
                                                       currentTime
                                                   );

                            string[] options = { startTime, currentTime };
                            string response = await this._dialogService.ShowDisplayAcionSheetView(
                                message,
                                Constants.ALERTVIEW_CANCEL, null, options);

                            // Cancel, or dismissing the sheet, gives a response that is not in the
                            // options, so the index is -1 and the command returns. If both display
                            // texts are the same string, IndexOf returns 0 and the published start
                            // time is used.
                            var responseIndex = Array.IndexOf(options, response);
                            if (responseIndex <= -1) return;
                            usedPublishedShiftStartTime = responseIndex == 0 ? true : false;
                        }

                        // The signature is read even when the position does not require one, and
                        // is passed to RequestClockIn as it stands.
                        var signatureByteArray = await SignatureFromStream();
                        if (EmployeeScheduleShift.EmployeeSchedule.IsPositionSignatureTimeClockEnabled && signatureByteArray == null)
                        {
                            await
                                _dialogService.ShowDisplayAlertView(
                                 Constants.ALERTVIEW_FAILED_TITLE,
                                 Constants.ALERTVIEW_SIGNATURE_REQUIRED_MESSAGE,
                                 Constants.ALERTVIEW_OK,
                                 false);
                            return;
                        }
                        // IsPolicyDocumentDisclaimerShown already implies IsPolicyDocumentEnabled,
                        // so this amounts to requiring the disclaimer tap whenever the disclaimer
                        // is shown.
                        if (!HasRecognizedPolicyDocument && IsPolicyDocumentEnabled && IsPolicyDocumentDisclaimerShown)
                        {
                            await
                                _dialogService.ShowFailedDisplayAlertView("Please tap the disclaimer to proceed.", false);
                            return;
                        }
                        // CapturePhoto returning false, for instance when no photo was taken, ends
                        // the command; the captured bytes are read back later through
                        // PhotoByteArray.
                        if (CachedData.Instance.CompanyConfig.MobilePhotoCaptureEnabled)
                        {
                            var isPhotoCaptured = await CapturePhoto();
                            if (!isPhotoCaptured)
                                return;
                        }
                        // A pending document count above zero hands control to the view through
                        // ShowPolicyDocumentListEventHandler. The clock-in is not sent, and
                        // isSuccess stays null, so no success or failure alert follows.
                        if (IsPolicyDocumentEnabled)
                        {
                            //check if pending docs exist
                            var pendingDocumentCount = await _policyDocumentService.GetRequiredDocumentBeforeShiftCount(CachedData.Instance.CurrentEmployee.EmployeeID, DateTime.Now, scheduleShiftPosition.Id, CachedData.Instance.CurrentEmployee.CompanyID);

                            if (pendingDocumentCount > 0)
                            {
                                ShowPolicyDocumentListEventHandler?.Invoke(null, scheduleShiftPosition.Id);
                                return;
                            }
                        }
                        // timeIn is the truncated time of the tap, taken at the start of the
                        // command, not the time the request is sent; RequestClockIn may replace it
                        // with the published start.
                        await RequestClockIn(timeIn, signatureByteArray, usedPublishedShiftStartTime, PhotoByteArray, isSiteValidForCheckingPosition, timeClockOffSiteType, scheduleShiftPosition, this.HasRecognizedPolicyDocument);
                        isSuccess = true;
                    }
                    catch (NoInternetException)
                    {
                        await _dialogService.ShowDisplayAlertView(
                            Constants.ALERTVIEW_FAILED_TITLE,
                            Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE,
                            Constants.ALERTVIEW_OK,
                            false);
                    }
                    catch (GalbeRio.Client.BaseHttpClient.APIVersion1.ApiValidationException ex)
                    {
                        string exceptionMessage = string.Empty;
                        // Error code 1301 gets the existing-timeclock message constant; every
                        // other validation code shows the server's message. isSuccess stays null,
                        // so the generic failure alert is not added.
                        if ((int)ex.ErrorCode == 1301) // ExistingTimeClockException 
                        {
                            exceptionMessage = Constants.ALERTVIEW_TIMECLOCK_EXISTING_TIMECLOCK_MESSAGE;
                        }
                        else
                        {
                            exceptionMessage = ex.Message;
                        }

                        await this._dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, exceptionMessage, Constants.ALERTVIEW_OK, false);
                    }
                    catch (Exception ex)
                    {
                        // Both objects are serialized as JSON attachments so the crash report
                        // shows the site and shift state. The site may still be null if the
                        // failure came before the lookup.
                        var attachments = new ErrorAttachmentLog[]
                        {
                            ErrorAttachmentLog.AttachmentWithText(Newtonsoft.Json.JsonConvert.SerializeObject(scheduleShiftPosition), "ScheduleShiftPosition.txt"),
                            ErrorAttachmentLog.AttachmentWithText(Newtonsoft.Json.JsonConvert.SerializeObject(EmployeeScheduleShift), "EmployeeScheduleShift.txt"),
                        };
                        isSuccess = false;
                        Dictionary<string, string> properties = new Dictionary<string, string>()
                        {
                            { Constants.ANALYTICS_METHOD_KEY, "MobileTimeClockViewModel.ClockInCommand" },
                        };
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, properties, attachments);
                    }
                    finally
                    {
                        // IsBusy is cleared before the alerts, so the buttons are usable again
                        // while the success or failure message is on screen.
                        IsBusy = false;
                        if (isSuccess != null && isSuccess  == true)
                        {
                            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(
                                   Constants.ANALYTICS_MOBILETIMECLOCK_CLOCKIN_SUCCESS_KEY, new Dictionary<string, string>() {
                                   { "Employee Email", UserDefaultsManager.CurrentUserEmail }});
                            // Subcontracted staff see their subcontract name in the message, but
                            // only when the company chooses to show subcontractors to staff.
                            string message = CachedData.Instance.CurrentEmployee.IsSubcontract && CachedData.Instance.CompanyConfig.ShowSubcontractorToStaff ? string.Format(Constants.ALERTVIEW_SUCCESS_CLOCKIN_SUBCONTRACTOR_MESSAGE, CachedData.Instance.CurrentEmployee.SubcontractName) : Constants.ALERTVIEW_SUCCESS_CLOCKIN_MESSAGE;

                            await _dialogService.ShowDisplayAlertView(
                                   Constants.ALERTVIEW_SUCCESS_TITLE,
                                   message,
                                   Constants.ALERTVIEW_OK,
                                   false);
                            // ClosePage also broadcasts the time clock update, so other screens
                            // refresh only when the page is still presented.
                            if (IsPagePresent)
                            {
                                await ClosePage();
                            }
                        }
                        if (isSuccess != null && isSuccess  == false)
                        {
                            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(
                                   Constants.ANALYTICS_MOBILETIMECLOCK_CLOCKIN_FAILED_KEY, new Dictionary<string, string>() {
                                   { "Employee Email", UserDefaultsManager.CurrentUserEmail }});
                            // The failure alert is queued on the main thread and not awaited, so
                            // the command finishes without waiting for the user to dismiss it.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await _dialogService.ShowDisplayAlertView(
                                      Constants.ALERTVIEW_FAILED_TITLE,
                                      Constants.ALERTVIEW_FAILED_MESSAGE,
                                      Constants.ALERTVIEW_OK,
                                      false);
                            });
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Runs the same site, device-time and GPS checks as ClockInCommand, with the start-break
        /// action type on every log. It skips the shift end-time, custom ID, early-start,
        /// signature, disclaimer, photo and policy-document steps, then sends a break entry through
        /// RequestStartBreak.
        /// </summary>
        public ICommand StartBreakCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (IsBusy)
                        return;

                    bool? isSuccess = null;
                    IsBusy = true;
                    RequestType = MobileTimeClockRequestType.ValidatingData;
                    TimeClockOffSiteType timeClockOffSiteType = TimeClockOffSiteType.None;
                    PositionModel scheduleShiftPosition = null;

                    try
                    {
                        if (EmployeeScheduleShift == null)
                        {
                            return;
                        }

                        CurrentPosition = CachedData.Instance.MobilePositionGPS;

                        RequestType = MobileTimeClockRequestType.GettingSiteInformation;
                        // An unscheduled shift has no schedule, so the position id comes from its
                        // timesheet entry; `.Value` unwraps the nullable id chosen by the
                        // conditional.
                        scheduleShiftPosition = await _locationService.GetMobileTimeClockPosition((EmployeeScheduleShift.EmployeeSchedule == null ? EmployeeScheduleShift.TimeSheetEntry.PositionId : EmployeeScheduleShift.EmployeeSchedule.PositionId).Value);
                        if (scheduleShiftPosition == null)
                        {
                            await _dialogService.ShowDisplayAlertView(
                                Constants.ALERTVIEW_FAILED_TITLE,
                                Constants.ALERTVIEW_FAILED_MESSAGE,
                                Constants.ALERTVIEW_OK,
                                false);
                            return;
                        }
                        // The location id follows the same schedule-or-timesheet rule, and it is
                        // passed to every log call below.
                        int locationId = EmployeeScheduleShift.EmployeeSchedule == null ? EmployeeScheduleShift.TimeSheetEntry.LocationId : EmployeeScheduleShift.EmployeeSchedule.LocationId;
                        if (scheduleShiftPosition.LocalTime != null)
                        {
                            if (MobileTimeClockUtility.IsDeviceTimeTampered((DateTime)scheduleShiftPosition.LocalTime))
                            {
                                var timeClockArguments =
                                    MobileTimeClockUtility.GenerateDeviceTamperedArguments(scheduleShiftPosition);
                                await RequestAddMobileTimeClockLog(MobileTimeClockLogType.DeviceTimeTampered, MobileTimeClockActionType.StartBreak,
                                    locationId, scheduleShiftPosition, timeClockArguments);
                                await this._dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_TIMECLOCK_DEVICE_TIME_TAMPERED_MESSAGE, Constants.ALERTVIEW_OK, false);
                                return;
                            }
                        }
                        // The rule is the same as in clock-in: zero coordinates or no distance
                        // limit means the break is recorded without GPS fields.
                        bool isSiteValidForCheckingPosition = scheduleShiftPosition.Longitude != 0 && scheduleShiftPosition.Latitude != 0 && scheduleShiftPosition.MobileTimeClockMaxDistance != null;
                        if (isSiteValidForCheckingPosition)
                        {
                            RequestType = MobileTimeClockRequestType.GettingUserLocationPermission;
                            if (!await _geolocatorManager.IsGPSEnabledAsync())
                            {
                                await _dialogService.ShowDisplayAlertView(
                                    Constants.ALERTVIEW_FAILED_TITLE,
                                    Constants.ALERTVIEW_TIMECLOCK_NEEDS_GPS_MESSAGE,
                                    Constants.ALERTVIEW_OK,
                                    false);
                                return;
                            }

                            RequestType = MobileTimeClockRequestType.GettingUserLocation;
                            if (await _geolocatorManager.IsUsingMockLocation())
                            {
                                await RequestAddMobileTimeClockLog(MobileTimeClockLogType.MockLocation,
                                    MobileTimeClockActionType.StartBreak, locationId,
                                    scheduleShiftPosition, null);
                                Microsoft.AppCenter.Analytics.Analytics.TrackEvent(
                                       Constants.ANALYTICS_MOBILETIMECLOCK_ISMOCKLOCATION_KEY, new Dictionary<string, string>() {
                                   { "Employee Email", UserDefaultsManager.CurrentUserEmail }});
                                await this._dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_TIMECLOCK_MOCK_LOCATION_DETECTED_MESSAGE, Constants.ALERTVIEW_OK, false);
                                return;
                            }

                            GPSRefetch gpsRefetch = await GPSRefetchUtility.GetGPSLocation(this._dialogService, GPSRefreshCounter, "Your location reading is too inaccurate. Do you want to proceed on saving using this location? Choosing 'No' will result to unsaved Timeclock. ", "({0} of 3) Your location reading is too inaccurate to record a timeclock.");

                            // NoGPSRecord, Failed and a declined low-accuracy prompt all end the command
                            // silently.
                            if (gpsRefetch.GPSStatus == GPSStatusEnum.Failed ||
                                gpsRefetch.GPSStatus == GPSStatusEnum.UserChooseNotToProceed || gpsRefetch.GPSStatus == GPSStatusEnum.NoGPSRecord)
                            {
                                return;
                            }

                            CurrentPosition = gpsRefetch.Position;

                            if (CurrentPosition == null)
                            {
                                await this._dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_TIMECLOCK_NEEDS_HIGH_GPS_ACCURACY_MESSAGE, Constants.ALERTVIEW_OK, false);
                                return;
                            }

                            bool isLocationWithinTheRange = MobileTimeClockUtility.IsDistanceWithinTheRange(scheduleShiftPosition, CurrentPosition);
                            if (!isLocationWithinTheRange)
                            {
                                bool hasTimeClockLogs = true;
                                timeClockOffSiteType = MobileTimeClockUtility.GetTimeClockOffSiteType(scheduleShiftPosition, CurrentPosition);
                                if (timeClockOffSiteType != TimeClockOffSiteType.None)
                                {
                                    hasTimeClockLogs = false;
                                    // Confirming the off-site prompt keeps the off-site type,
                                    // which RequestStartBreak stores on the break entry as
                                    // IsOffSite and OffSiteType.
                                    if (!await this._dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_TIMECLOCK_OFFSITE_TITLE, Constants.ALERTVIEW_TIMECLOCK_OFFSITE_START_BREAK_MESSAGE, Constants.ALERTVIEW_YES, Constants.ALERTVIEW_NO, false))
                                        return;
                                }

                                if (hasTimeClockLogs)
                                {
                                    var timeClockArguments = GenerateOutOfRangeArguments(scheduleShiftPosition);
                                    await RequestAddMobileTimeClockLog(MobileTimeClockLogType.OutOfRange,
                                        MobileTimeClockActionType.StartBreak,
                                        locationId, scheduleShiftPosition, timeClockArguments);
                                    await this._dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE,
                                        Constants.ALERTVIEW_TIMECLOCK_OUTOFRANGE_CLOCKIN_MESSAGE, Constants.ALERTVIEW_OK, false);
                                    return;
                                }

                            }
                        }

                        // Only reached after every check passed; the position used is the fresh
                        // fix when the site was GPS-checked, otherwise the cached reading.
                        await RequestStartBreak(isSiteValidForCheckingPosition, timeClockOffSiteType);
                        isSuccess = true;
                    }
                    catch (NoInternetException)
                    {
                        await _dialogService.ShowDisplayAlertView(
                            Constants.ALERTVIEW_FAILED_TITLE,
                            Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE,
                            Constants.ALERTVIEW_OK,
                            false);
                    }
                    catch (Exception ex)
                    {
                        var attachments = new ErrorAttachmentLog[]
                        {
                            ErrorAttachmentLog.AttachmentWithText(Newtonsoft.Json.JsonConvert.SerializeObject(scheduleShiftPosition), "ScheduleShiftPosition.txt"),
                            ErrorAttachmentLog.AttachmentWithText(Newtonsoft.Json.JsonConvert.SerializeObject(EmployeeScheduleShift), "EmployeeScheduleShift.txt"),
                        };
                        isSuccess = false;
                        Dictionary<string, string> properties = new Dictionary<string, string>()
                        {
                            { Constants.ANALYTICS_METHOD_KEY, "MobileTimeClockViewModel.StartBreakCommand" },
                        };
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, properties, attachments);
                    }
                    finally
                    {
                        IsBusy = false;
                        if (isSuccess != null && isSuccess  == true)
                        {
                            await _dialogService.ShowDisplayAlertView(
                                Constants.ALERTVIEW_SUCCESS_TITLE,
                                Constants.ALERTVIEW_SUCCESS_START_BREAK_MESSAGE,
                                Constants.ALERTVIEW_OK,
                                false);
                            if (IsPagePresent)
                            {
                                await ClosePage();
                            }
                        }
                        // Unlike the clock-in failure alert, this one is awaited directly rather
                        // than queued on the main thread.
                        if (isSuccess != null && isSuccess  == false)
                        {
                            await _dialogService.ShowDisplayAlertView(
                                Constants.ALERTVIEW_FAILED_TITLE,
                                Constants.ALERTVIEW_FAILED_MESSAGE,
                                Constants.ALERTVIEW_OK,
                                false);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Mirrors StartBreakCommand with the end-break action type and off-site message. It
        /// finishes by closing every open break entry through RequestEndBreak.
        /// </summary>
        public ICommand EndBreakCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (IsBusy)
                        return;

                    bool? isSuccess = null;
                    IsBusy = true;
                    RequestType = MobileTimeClockRequestType.ValidatingData;
                    TimeClockOffSiteType timeClockOffSiteType = TimeClockOffSiteType.None;
                    PositionModel scheduleShiftPosition = null;

                    try
                    {
                        if (EmployeeScheduleShift == null)
                        {
                            return;
                        }

                        CurrentPosition = CachedData.Instance.MobilePositionGPS;

                        RequestType = MobileTimeClockRequestType.GettingSiteInformation;
                        scheduleShiftPosition = await _locationService.GetMobileTimeClockPosition((EmployeeScheduleShift.EmployeeSchedule == null ? EmployeeScheduleShift.TimeSheetEntry.PositionId : EmployeeScheduleShift.EmployeeSchedule.PositionId).Value);
                        if (scheduleShiftPosition == null)
                        {
                            await _dialogService.ShowDisplayAlertView(
                                Constants.ALERTVIEW_FAILED_TITLE,
                                Constants.ALERTVIEW_FAILED_MESSAGE,
                                Constants.ALERTVIEW_OK,
                                false);
                            return;
                        }
                        int locationId = EmployeeScheduleShift.EmployeeSchedule == null ? EmployeeScheduleShift.TimeSheetEntry.LocationId : EmployeeScheduleShift.EmployeeSchedule.LocationId;
                        if (scheduleShiftPosition.LocalTime != null)
                        {
                            if (MobileTimeClockUtility.IsDeviceTimeTampered((DateTime)scheduleShiftPosition.LocalTime))
                            {
                                var timeClockArguments =
                                    MobileTimeClockUtility.GenerateDeviceTamperedArguments(scheduleShiftPosition);
                                await RequestAddMobileTimeClockLog(MobileTimeClockLogType.DeviceTimeTampered, MobileTimeClockActionType.EndBreak,
                                    locationId, scheduleShiftPosition, timeClockArguments);
                                await this._dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_TIMECLOCK_DEVICE_TIME_TAMPERED_MESSAGE, Constants.ALERTVIEW_OK, false);
                                return;
                            }
                        }
                        bool isSiteValidForCheckingPosition = scheduleShiftPosition.Longitude != 0 && scheduleShiftPosition.Latitude != 0 && scheduleShiftPosition.MobileTimeClockMaxDistance != null;
                        if (isSiteValidForCheckingPosition)
                        {

                            RequestType = MobileTimeClockRequestType.GettingUserLocationPermission;
                            if (!await _geolocatorManager.IsGPSEnabledAsync())
                            {
                                await _dialogService.ShowDisplayAlertView(
                                    Constants.ALERTVIEW_FAILED_TITLE,
                                    Constants.ALERTVIEW_TIMECLOCK_NEEDS_GPS_MESSAGE,
                                    Constants.ALERTVIEW_OK,
                                    false);
                                return;
                            }

                            RequestType = MobileTimeClockRequestType.GettingUserLocation;
                            if (await _geolocatorManager.IsUsingMockLocation())
                            {
                                await RequestAddMobileTimeClockLog(MobileTimeClockLogType.MockLocation,
                                    MobileTimeClockActionType.EndBreak, locationId,
                                    scheduleShiftPosition, null);
                                Microsoft.AppCenter.Analytics.Analytics.TrackEvent(
                                       Constants.ANALYTICS_MOBILETIMECLOCK_ISMOCKLOCATION_KEY, new Dictionary<string, string>() {
                                   { "Employee Email", UserDefaultsManager.CurrentUserEmail }});
                                await this._dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_TIMECLOCK_MOCK_LOCATION_DETECTED_MESSAGE, Constants.ALERTVIEW_OK, false);
                                return;
                            }

                            GPSRefetch gpsRefetch = await GPSRefetchUtility.GetGPSLocation(this._dialogService, GPSRefreshCounter, "Your location reading is too inaccurate. Do you want to proceed on saving using this location? Choosing 'No' will result to unsaved Timeclock. ", "({0} of 3) Your location reading is too inaccurate to record a timeclock.");

                            // NoGPSRecord, Failed and a declined low-accuracy prompt all end the command
                            // silently.
                            if (gpsRefetch.GPSStatus == GPSStatusEnum.Failed ||
                                gpsRefetch.GPSStatus == GPSStatusEnum.UserChooseNotToProceed || gpsRefetch.GPSStatus == GPSStatusEnum.NoGPSRecord)
                            {
                                return;
                            }

                            CurrentPosition = gpsRefetch.Position;

                            if (CurrentPosition == null)
                            {
                                await this._dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_TIMECLOCK_NEEDS_HIGH_GPS_ACCURACY_MESSAGE, Constants.ALERTVIEW_OK, false);
                                return;
                            }

                            bool isLocationWithinTheRange = MobileTimeClockUtility.IsDistanceWithinTheRange(scheduleShiftPosition, CurrentPosition);
                            if (!isLocationWithinTheRange)
                            {
                                bool hasTimeClockLogs = true;
                                timeClockOffSiteType = MobileTimeClockUtility.GetTimeClockOffSiteType(scheduleShiftPosition, CurrentPosition);
                                if (timeClockOffSiteType != TimeClockOffSiteType.None)
                                {
                                    hasTimeClockLogs = false;
                                    // Yes keeps the off-site type for the closed break entries; No
                                    // ends the command with nothing sent.
                                    if (!await this._dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_TIMECLOCK_OFFSITE_TITLE, Constants.ALERTVIEW_TIMECLOCK_OFFSITE_END_BREAK_MESSAGE, Constants.ALERTVIEW_YES, Constants.ALERTVIEW_NO, false))
                                        return;
                                }

                                if (hasTimeClockLogs)
                                {
                                    var timeClockArguments = GenerateOutOfRangeArguments(scheduleShiftPosition);
                                    await RequestAddMobileTimeClockLog(MobileTimeClockLogType.OutOfRange,
                                        MobileTimeClockActionType.EndBreak,
                                        locationId, scheduleShiftPosition, timeClockArguments);

                                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent(
                                        "StartBreakOutOfRangeFailed",
                                        new Dictionary<string, string>() { { "Employee Email", UserDefaultsManager.CurrentUserEmail } });
                                    await this._dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE,
                                        Constants.ALERTVIEW_TIMECLOCK_OUTOFRANGE_CLOCKIN_MESSAGE, Constants.ALERTVIEW_OK, false);
                                    return;
                                }

                            }
                        }

                        // RequestEndBreak closes the open breaks found in the selected shift's own
                        // timesheet entries, so this works only when the shift data loaded with
                        // the page already holds them.
                        await RequestEndBreak(isSiteValidForCheckingPosition, timeClockOffSiteType);
                        isSuccess = true;
                    }
                    catch (NoInternetException)
                    {
                        await _dialogService.ShowDisplayAlertView(
                            Constants.ALERTVIEW_FAILED_TITLE,
                            Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE,
                            Constants.ALERTVIEW_OK,
                            false);
                    }
                    catch (Exception ex)
                    {
                        var attachments = new ErrorAttachmentLog[]
                        {
                            ErrorAttachmentLog.AttachmentWithText(Newtonsoft.Json.JsonConvert.SerializeObject(scheduleShiftPosition), "ScheduleShiftPosition.txt"),
                            ErrorAttachmentLog.AttachmentWithText(Newtonsoft.Json.JsonConvert.SerializeObject(EmployeeScheduleShift), "EmployeeScheduleShift.txt"),
                        };
                        isSuccess = false;
                        Dictionary<string, string> properties = new Dictionary<string, string>()
                        {
                            { Constants.ANALYTICS_METHOD_KEY, "MobileTimeClockViewModel.EndBreakCommand" },
                        };
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, properties, attachments);
                    }
                    finally
                    {
                        IsBusy = false;
                        if (isSuccess != null && isSuccess  == true)
                        {
                            await _dialogService.ShowDisplayAlertView(
                                Constants.ALERTVIEW_SUCCESS_TITLE,
                                Constants.ALERTVIEW_SUCCESS_END_BREAK_MESSAGE,
                                Constants.ALERTVIEW_OK,
                                false);
                            if (IsPagePresent)
                            {
                                await ClosePage();
                            }
                        }
                        if (isSuccess != null &&  isSuccess  == false)
                        {
                            await _dialogService.ShowDisplayAlertView(
                                Constants.ALERTVIEW_FAILED_TITLE,
                                Constants.ALERTVIEW_FAILED_MESSAGE,
                                Constants.ALERTVIEW_OK,
                                false);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// The IsBusy guard here only rejects taps while another flow is running; the clock-out
        /// methods set IsBusy themselves and clear it in their finally blocks.
        /// </summary>
        public override ICommand ClockOutCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (IsBusy)
                        return;

                    if (EmployeeScheduleShift == null)
                    {
                        return;
                    }

                    // The cached GPS reading is the position used when the site skips GPS checks;
                    // the clock-out methods replace it with a fresh fix otherwise.
                    CurrentPosition = CachedData.Instance.MobilePositionGPS;

                    // A schedule on the shift means a published shift; without one the shift came
                    // from a timesheet entry and is treated as unscheduled.
                    if (EmployeeScheduleShift.EmployeeSchedule != null)
                    {
                        await ClockOutPublishedShift();
                    }
                    else
                    {
                        await ClockOutUnscheduledShift();
                    }
                });
            }
        }

        /// <summary>
        /// Opens the page for starting an unscheduled shift; the visibility of the button is
        /// governed by IsUnscheduleShiftButtonVisible.
        /// </summary>
        public ICommand ShowUnscheduleShiftCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await _mobileTimeClockNavigation.NavigateToUnschedulePage();
                });
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Builds the initial state from the context the page was opened with. Running shifts are
        /// listed in preference to shifts waiting for clock-in, a lone shift is selected
        /// automatically, and background location listening is started if it is off.
        /// </summary>
        public MobileTimeClockViewModel(MobileTimeClockContext mobileTimeClockContext, IRunsheetService runsheetService, IPatrolActivityService patrolActivityService, IDialogService dialogService, IMobileTimeClockNavigation mobileTimeClockNavigation)
        {
            // Must come before any shift selection: the EmployeeScheduleShift setter reads
            // CompanyQuestions to decide which question form to show.
            CompanyQuestions = mobileTimeClockContext.Questions;
            _mobileTimeClockNavigation = mobileTimeClockNavigation;
            _dialogService = dialogService;
            _runsheetService = runsheetService;
            _patrolActivityService = patrolActivityService;

            // A shift already in progress means the user is here to break or clock out. For
            // example, one open unscheduled shift plus two upcoming published shifts yields a list
            // holding only the open one.
            var activeShifts = mobileTimeClockContext.EmployeeSchedules.Where(ess =>
                    ess.EmployeeScheduleType == EmployeeScheduleType.CloseUnscheduleShift ||
                    ess.EmployeeScheduleType == EmployeeScheduleType.OnBreak ||
                    ess.EmployeeScheduleType == EmployeeScheduleType.PublishedShiftClockOut)
                .ToList();

            if (activeShifts.Count() >= 1)
            {
                ScheduleShifts = activeShifts;
            }
            else
            {
                // With nothing running, the clock-in candidates are listed instead; shifts of any
                // other type are left out of both lists.
                ScheduleShifts = mobileTimeClockContext.EmployeeSchedules
                    .Where(ess => ess.EmployeeScheduleType == EmployeeScheduleType.PublishedShiftClockIn)
                    .ToList();
            }

            // A single shift is selected through the setter, which raises the flag notifications
            // and prepares the question form and custom IDs.
            if (ScheduleShifts.Count == 1)
            {
                EmployeeScheduleShift = ScheduleShifts.FirstOrDefault();
            }
            else
            {
                // With zero or several shifts nothing is selected, so this call only hides the
                // question view (it returns false for a null shift).
                ShowCovidQuestionForm();
            }

            // GPS readings are needed for range checks, so location listening is started here when
            // the geolocator is not already listening.
            if (!CrossGeolocator.Current.IsListening)
            {
                DependencyService.Get<IBackgroundTasks>().StartLocationListening();
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Clock-out for a shift with a published schedule. It gathers the signatures and a fresh
        /// GPS fix, then lets MobileTimeClockValidator decide the outcome. Failure codes map to
        /// alerts, and on success it asks the user's follow-up questions, captures a photo, ends an
        /// open patrol or runsheet, sends the clock-out and adds a wage advance fund. IsBusy covers
        /// the whole method and is cleared in finally.
        /// </summary>
        private async Task ClockOutPublishedShift()
        {
            bool? isSuccess = null;
            bool hasInvalidVirtualAccountSetup = false;
            CompanyConfig wageAdvancementConfiguration = null;
            EmployeeClockOutFund employeeClockOutFund = null;
            IsBusy = true;
            RequestType = MobileTimeClockRequestType.ValidatingData;
            TimeClockValidationResult timeClockValidationResult = null;
            try
            {
                var signatureByteArray = await SignatureFromStream();
                // CustomerSignatureFromStream is optional; when the view has not supplied it, the
                // customer signature is null and the validator decides whether that is acceptable.
                var customerSignatureByteArray = CustomerSignatureFromStream != null ? await CustomerSignatureFromStream() : null;
                MobileTimeClockValidator mobileTimeClockValidator = new MobileTimeClockValidator();
                var scheduleShiftPosition = await _locationService.GetMobileTimeClockPosition(EmployeeScheduleShift.EmployeeSchedule.PositionId);
                // GPS-enabled, mock-location and missing-position checks are left to the
                // validator, whose result codes are mapped below; only the refetch happens here.
                if (mobileTimeClockValidator.SiteValidForCheckingGPS(scheduleShiftPosition))
                {
                    GPSRefetch gpsRefetch = await GPSRefetchUtility.GetGPSLocation(this._dialogService, GPSRefreshCounter, "Your location reading is too inaccurate. Do you want to proceed on saving using this location? Choosing 'No' will result to unsaved Timeclock. ", "({0} of 3) Your location reading is too inaccurate to record a timeclock.");
                    // NoGPSRecord, Failed and a declined low-accuracy prompt all end the clock-out
                    // silently, before validation.
                    if (gpsRefetch.GPSStatus == GPSStatusEnum.Failed ||
                        gpsRefetch.GPSStatus == GPSStatusEnum.UserChooseNotToProceed || gpsRefetch.GPSStatus == GPSStatusEnum.NoGPSRecord)
                    {
                        return;
                    }
                    CurrentPosition = gpsRefetch.Position;
                }
                // The validator receives everything the clock-out needs: the schedule, the site,
                // the employee, the position, both signatures, the manager-approval choice, the
                // customer name and the timesheet note. Its result carries the site and the
                // off-site details used by RequestScheduledClockOut.
                timeClockValidationResult = await mobileTimeClockValidator.ValidatePublishedShiftClockOut(EmployeeScheduleShift.EmployeeSchedule, scheduleShiftPosition, UserDefaultsManager.CurrentUserEmployeeId, CurrentPosition, signatureByteArray, IsManagerClockOutApproval, CustomerName, customerSignatureByteArray, TimeSheetNoteString);
                // Each failure code shows its alert and returns with isSuccess still null, so the
                // finally block only clears IsBusy.
                switch (timeClockValidationResult.ResultCode)
                {
                    case TimeClockValidationResultCode.EmployeeScheduleShiftNull:
                        await this._dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE, false);
                        return;
                    case TimeClockValidationResultCode.ClockOutDateTimeIsLessThanShitStartTime:
                        // The shift start is formatted with the default time format constant and
                        // placed into the message, so the user sees the earliest allowed clock-out
                        // time.
                        string message = string.Format(Constants.ALERTVIEW_CLOCKOUT_BEFORE_START_SHIFT_TIME_MESSAGE, EmployeeScheduleShift.EmployeeSchedule.StartTime.ToString(Constants.DEFAULT_TIME_FORMAT));
                        await this._dialogService.ShowFailedDisplayAlertView(message, false);
                        return;
                    case TimeClockValidationResultCode.SiteIsNull:
                        await this._dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE, false);
                        return;
                    case TimeClockValidationResultCode.SignatureRequired:
                        await this._dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_SIGNATURE_REQUIRED_MESSAGE, false);
                        return;
                    case TimeClockValidationResultCode.CustomerNameRequired:
                        await this._dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_CUSTOMER_NAME_REQUIRED_MESSAGE, false);
                        return;
                    case TimeClockValidationResultCode.CustomerSignatureRequired:
                        await this._dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_CUSTOMER_SIGNATURE_REQUIRED_MESSAGE, false);
                        return;
                    case TimeClockValidationResultCode.HasDraftIncidentReport:
                        await this._dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_CLOCKOUT_HAVE_DRAFT_INCIDENT_REPORT_MESSAGE, false);
                        return;
                    case TimeClockValidationResultCode.GPSNotEnabled:
                        await this._dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMECLOCK_NEEDS_GPS_MESSAGE, false);
                        return;
                    // The log uses the site returned by the validator and the schedule's location
                    // id, so the record matches the position that was checked.
                    case TimeClockValidationResultCode.UsingMockLocation:
                        await RequestAddMobileTimeClockLog(MobileTimeClockLogType.MockLocation,
                            MobileTimeClockActionType.ClockOut, EmployeeScheduleShift.EmployeeSchedule.LocationId,
                            timeClockValidationResult.Site, null);
                        Microsoft.AppCenter.Analytics.Analytics.TrackEvent(
                               Constants.ANALYTICS_MOBILETIMECLOCK_ISMOCKLOCATION_KEY, new Dictionary<string, string>() {
                                   { "Employee Email", UserDefaultsManager.CurrentUserEmail }});
                        await this._dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMECLOCK_MOCK_LOCATION_DETECTED_MESSAGE, false);
                        return;
                    case TimeClockValidationResultCode.GPSPositionIsNull:
                        await this._dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMECLOCK_NEEDS_HIGH_GPS_ACCURACY_MESSAGE, false);
                        return;
                    case TimeClockValidationResultCode.TimeSheetNoteRequired:
                        await this._dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMECLOCK_NO_TIMESHEETNOTE_MESSAGE, false);
                        return;
                    case TimeClockValidationResultCode.TimeSheetEntryNull:
                        await this._dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE, false);
                        return;
                    case TimeClockValidationResultCode.TimeClockEntryNull:
                        await this._dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE, false);
                        return;
                    // Logs the device-time mismatch against the validator's site before telling
                    // the user; no clock-out is sent.
                    case TimeClockValidationResultCode.DeviceTimeTampered:
                        var timeClockArguments =
                                    MobileTimeClockUtility.GenerateDeviceTamperedArguments(timeClockValidationResult.Site);
                        await RequestAddMobileTimeClockLog(MobileTimeClockLogType.DeviceTimeTampered, MobileTimeClockActionType.ClockOut,
                            EmployeeScheduleShift.EmployeeSchedule.LocationId, timeClockValidationResult.Site, timeClockArguments);
                        await this._dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_TIMECLOCK_DEVICE_TIME_TAMPERED_MESSAGE, Constants.ALERTVIEW_OK, false);
                        return;
                    // Success and any code not listed above both continue to the clock-out, so a
                    // new validator code lands here unless a case is added for it.
                    case TimeClockValidationResultCode.Success:
                    default:
                        // Each follow-up code asks the user something. Declining the off-site
                        // prompt, or cancelling the end-time choice, ends the clock-out with
                        // nothing sent.
                        foreach (var userValidationCode in timeClockValidationResult.TimeClockUserValidationResultCodes)
                        {
                            if (userValidationCode == TimeClockUserValidationResultCode.UserValidatesOffSiteClockOut)
                            {
                                bool response = await this._dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_TIMECLOCK_OFFSITE_TITLE, Constants.ALERTVIEW_TIMECLOCK_OFFSITE_CLOCKOUT_MESSAGE, Constants.ALERTVIEW_YES, Constants.ALERTVIEW_NO, false);
                                if (!response)
                                    return;
                            }

                            // A late clock-out offers two times. For example, with a shift ending
                            // at 17:00 and a tap at 17:25, choosing the first option records 17:00
                            // as the time out and choosing the second records the current time.
                            if (userValidationCode == TimeClockUserValidationResultCode.UserValidateUsePublishedEndTimeAsTimeOut)
                            {
                                string publishedShiftEndTime = Utils.GetTimeDisplayText(EmployeeScheduleShift.EmployeeSchedule.EndTime);
                                string currentTime = Utils.GetTimeDisplayText(DateTime.Now);
                                string lateClockOutMessage = string.Format(Constants.ALERTVIEW_TIMECLOCK_LATE_CLOCKOUT_MESSAGE,
                                                           publishedShiftEndTime,
                                                           currentTime
                                                       );

                                string[] options = { publishedShiftEndTime, currentTime };
                                string response = await this._dialogService.ShowDisplayAcionSheetView(
                                    lateClockOutMessage,
                                    Constants.ALERTVIEW_CANCEL, null, options);

                                var responseIndex = Array.IndexOf(options, response);
                                if (responseIndex <= -1) return;
                                // The choice is written back onto the validation result, which is
                                // what RequestScheduledClockOut reads below.
                                timeClockValidationResult.UsedPublishedShiftEndTime = responseIndex == 0 ? true : false;
                            }
                        }
                        // A photo is required only on the plain clock-out path; when the
                        // manager-approval button applies, no photo is captured.
                        if (!IsSubmitToManagerForApprovalButtonShown && CachedData.Instance.CompanyConfig.MobilePhotoCaptureEnabled == true)
                        {
                            var isPhotoCaptured = await CapturePhoto();
                            if (!isPhotoCaptured)
                                return;
                        }

                        // Both the company setting, fetched from the server, and the employee's
                        // patrol access must be true before patrols or runsheets are looked at.
                        var enablePatrolFeature = await _companyService.GetCompanyConfig("EnablePatrolFeature");
                        var employeeConfigurationPatrolFeature = UserDefaultsManager.EmployeeConfiguration.AllowAccessPatrolSites;

                        if (enablePatrolFeature.ToBooleanValue() && employeeConfigurationPatrolFeature)
                        {
                            // Both lookups run before any prompt, so either an active runsheet or
                            // a last patrol activity may trigger the question below.
                            var activeRunsheetSession = await _runsheetService.GetActiveRunsheet();
                            var lastPatrolActivity = await _patrolActivityService.GetEmployeeLastInInRangeActivity();

                            if (lastPatrolActivity != null || activeRunsheetSession != null)
                            {
                                // Only an activity whose text equals "in" (case-insensitive)
                                // counts as an open patrol. Any other value, or no activity, lets
                                // clock-out proceed without ending a patrol.
                                bool isLastPatrolActivityIsIn = lastPatrolActivity?.Activity.ToLower().Equals("in") == true;

                                // The message prefers the runsheet. With both an active runsheet
                                // and an open patrol, the runsheet template name is shown, yet
                                // both are ended after the user agrees.
                                if (activeRunsheetSession != null || isLastPatrolActivityIsIn)
                                {
                                    string messageToDisplay = activeRunsheetSession != null
                                        ? string.Format(Constants.ALERTVIEW_TIMECLOCK_END_RUNSHEET_MESSAGE, activeRunsheetSession.RunsheetTemplateName)
                                        : string.Format(Constants.ALERTVIEW_TIMECLOCK_END_PATROLS_MESSAGE, lastPatrolActivity.PatrolSite?.Name);
                                    // Yes ends the patrol and runsheet and continues the
                                    // clock-out; Wait returns with nothing sent, leaving the shift
                                    // running.
                                    if (!await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, messageToDisplay, Constants.ALERTVIEW_YES, Constants.ALERTVIEW_WAIT, false))
                                        return;
                                    // The patrol end time is truncated to whole seconds like other
                                    // entries and marked with the mobile clock-out off-site type.
                                    if (isLastPatrolActivityIsIn)
                                    {
                                        var currentDateTime = DateTime.Now;
                                        DateTime datetimeMarked = new DateTime(currentDateTime.Year, currentDateTime.Month, currentDateTime.Day, currentDateTime.Hour, currentDateTime.Minute, currentDateTime.Second);
                                        // Built from CurrentPosition, which is the fresh fix when
                                        // the site was GPS-checked and the cached reading
                                        // otherwise. The mock flag and refresh count are fixed
                                        // values.
                                        UserCoordinates coordinates = new UserCoordinates
                                        {
                                            Latitude = CurrentPosition.Latitude,
                                            Longitude = CurrentPosition.Longitude,
                                            ErrorAccuracy = CurrentPosition.Accuracy,
                                            TimeStamp = CurrentPosition.Timestamp,
                                            IsUsingMockLocation = false,
                                            GPSRefreshCount = 0
                                        };
                                        await _patrolActivityService.EndPatrolActivity(lastPatrolActivity.PatrolSiteId, datetimeMarked, coordinates, true, PatrolOffSiteType.MobileClockOut, null, null, null, null);
                                    }
                                    // The runsheet session is ended after the patrol, and only
                                    // when one was found to be active.
                                    if (activeRunsheetSession != null)
                                    {
                                        await _runsheetService.EndRunsheetSession(activeRunsheetSession.Id);
                                    }
                                }
                            }
                        }
                        // RequestType switches to ClockOut so the view shows that the final
                        // request is in progress.
                        RequestType = MobileTimeClockRequestType.ClockOut;
                        // Sends the clock-out with the user's end-time choice, the validator's
                        // off-site details and site, both signatures and the captured photo. The
                        // returned time clock entry id feeds the wage advance step.
                        int timeClockEntryId = await RequestScheduledClockOut(timeClockValidationResult.UsedPublishedShiftEndTime, timeClockValidationResult.IsSiteValidForCheckingPosition, timeClockValidationResult.IsClockOutOffSite, timeClockValidationResult.Site, timeClockValidationResult.TimeClockOffSiteType, false, signatureByteArray, customerSignatureByteArray, PhotoByteArray);
                        // An id of zero is treated as no entry created, so no wage advance fund is
                        // requested.
                        if (timeClockEntryId != 0)
                        {
                            wageAdvancementConfiguration = await _companyService.GetCompanyConfig("EnableWageAdvancement");
                            if (wageAdvancementConfiguration != null && wageAdvancementConfiguration.ToBooleanValue())
                            {
                                employeeClockOutFund = await _wageAdvancementService.AddFundWithTimeClockEntryId(timeClockEntryId);
                            }
                        }
                        isSuccess = true;
                        break;
                }
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowDisplayAlertView(
                    Constants.ALERTVIEW_FAILED_TITLE,
                    Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE,
                    Constants.ALERTVIEW_OK,
                    false);
            }
            catch (GalbeRio.Client.BaseHttpClient.APIVersion2.ApiValidationException ex)
            {
                // An invalid virtual account setup still counts as a completed clock-out. The
                // return inside catch lets finally run with isSuccess true, and the success alert
                // carries an extra notice.
                if (ex.GetFirstErrorCode() == GalbeRio.Client.BaseHttpClient.APIVersion2.ErrorCode.InvalidVirtualAccountSetup)
                {
                    hasInvalidVirtualAccountSetup = true;
                    isSuccess = true;
                    return;
                }
                // Any other validation error shows its first message; isSuccess stays null, so no
                // generic failure alert is added.
                await _dialogService.ShowFailedDisplayAlertView(ex.GetFirstErrorMessage(), false);
            }
            catch (Exception ex)
            {
                // Unexpected errors are reported with the validator's site when one was obtained;
                // isSuccess false makes the finally block show the generic failure alert.
                isSuccess = false;
                MobileTimeClockUtility.TrackError(ex, timeClockValidationResult?.Site, EmployeeScheduleShift, "MobileTimeClockViewModel.ClockOutPublishedShift");
            }
            finally
            {
                // On success, the welfare check is cleared and the message is built: a
                // subcontractor variant, then an optional wage advance line, then an optional
                // virtual account notice.
                if (isSuccess != null && isSuccess  == true)
                {
                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent(
                                   Constants.ANALYTICS_MOBILETIMECLOCK_CLOCKOUT_SUCCESS_KEY, new Dictionary<string, string>() {
                                   { "Employee Email", UserDefaultsManager.CurrentUserEmail }});
                    WelfareCheckManager.GetInstance().ClearWelfareCheck();
                    string successMessage = CachedData.Instance.CurrentEmployee.IsSubcontract &&
                                   CachedData.Instance.CompanyConfig.ShowSubcontractorToStaff
                        ? string.Format(Constants.ALERTVIEW_SUCCESS_CLOCKOUT_SUBCONTRACTOR_MESSAGE, CachedData.Instance.CurrentEmployee.SubcontractName)
                        : Constants.ALERTVIEW_SUCCESS_CLOCKOUT_MESSAGE;
                    if (wageAdvancementConfiguration != null && wageAdvancementConfiguration.ToBooleanValue() && employeeClockOutFund != null)
                    {
                        // The literal dollar sign precedes the formatted amount, with two
                        // decimals. For example, an amount of 45.5 reads "wage advance $45.50
                        // available" in a culture that uses a dot as the decimal separator.
                        successMessage = $"{successMessage} This shift qualifies for wage advance ${employeeClockOutFund.Amount:F2} available";
                    }
                    if (hasInvalidVirtualAccountSetup)
                    {
                        successMessage = $"{successMessage} {Constants.ALERTVIEW_TIMECLOCK_HAS_INVALID_VIRTUAL_ACCOUNT_SETUP_MESSAGE}";
                    }
                    await _dialogService.ShowDisplayAlertView(
                           Constants.ALERTVIEW_SUCCESS_TITLE,
                           successMessage,
                           Constants.ALERTVIEW_OK,
                           false);

                    if (IsPagePresent)
                    {
                        await ClosePage();
                    }
                }
                // The failure alert is queued on the main thread without waiting, and IsBusy is
                // cleared right after.
                if (isSuccess != null && isSuccess  == false)
                {
                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent(
                                  Constants.ANALYTICS_MOBILETIMECLOCK_CLOCKOUT_FAILED_KEY, new Dictionary<string, string>() {
                                   { "Employee Email", UserDefaultsManager.CurrentUserEmail }});
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _dialogService.ShowDisplayAlertView(
                            Constants.ALERTVIEW_FAILED_TITLE,
                            Constants.ALERTVIEW_FAILED_MESSAGE,
                            Constants.ALERTVIEW_OK,
                            false);
                    });
                }
                // Cleared last, after the alerts, so the screen stays busy while the success alert
                // is open.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Clock-out for a shift known only through its timesheet entry. It follows the published
        /// path but with the unscheduled validator, asks only the off-site question, and does no
        /// patrol or runsheet handling before sending the clock-out.
        /// </summary>
        private async Task ClockOutUnscheduledShift()
        {
            bool? isSuccess = null;
            bool hasInvalidVirtualAccountSetup = false;
            CompanyConfig wageAdvancementConfiguration = null;
            EmployeeClockOutFund employeeClockOutFund = null;
            IsBusy = true;
            RequestType = MobileTimeClockRequestType.ValidatingData;
            TimeClockValidationResult timeClockValidationResult = null;
            try
            {
                var signatureByteArray = await SignatureFromStream();
                var customerSignatureByteArray = CustomerSignatureFromStream != null ? await CustomerSignatureFromStream() : null;
                MobileTimeClockValidator mobileTimeClockValidator = new MobileTimeClockValidator();
                // The position id comes from the timesheet entry, and the cast unwraps its
                // nullable value.
                var scheduleShiftPosition = await _locationService.GetMobileTimeClockPosition((int)EmployeeScheduleShift.TimeSheetEntry.PositionId);
                if (mobileTimeClockValidator.SiteValidForCheckingGPS(scheduleShiftPosition))
                {
                    GPSRefetch gpsRefetch = await GPSRefetchUtility.GetGPSLocation(this._dialogService, GPSRefreshCounter, "Your location reading is too inaccurate. Do you want to proceed on saving using this location? Choosing 'No' will result to unsaved Timeclock. ", "({0} of 3) Your location reading is too inaccurate to record a timeclock.");
                    // NoGPSRecord, Failed and a declined low-accuracy prompt all end the clock-out
                    // silently, before validation.
                    if (gpsRefetch.GPSStatus == GPSStatusEnum.Failed ||
                        gpsRefetch.GPSStatus == GPSStatusEnum.UserChooseNotToProceed || gpsRefetch.GPSStatus == GPSStatusEnum.NoGPSRecord)
                    {
                        return;
                    }
                    CurrentPosition = gpsRefetch.Position;
                }

                // The validator receives the timesheet entry instead of a schedule; every other
                // argument matches the published path.
                timeClockValidationResult = await mobileTimeClockValidator.ValidateUnscheduledShiftClockOut(EmployeeScheduleShift.TimeSheetEntry, scheduleShiftPosition, UserDefaultsManager.CurrentUserEmployeeId, CurrentPosition, signatureByteArray, IsManagerClockOutApproval, CustomerName, customerSignatureByteArray, TimeSheetNoteString);
                switch (timeClockValidationResult.ResultCode)
                {
                    case TimeClockValidationResultCode.EmployeeScheduleShiftNull:
                        await this._dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE, false);
                        return;
                    case TimeClockValidationResultCode.SiteIsNull:
                        await this._dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE, false);
                        return;
                    case TimeClockValidationResultCode.SignatureRequired:
                        await this._dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_SIGNATURE_REQUIRED_MESSAGE, false);
                        return;
                    case TimeClockValidationResultCode.CustomerNameRequired:
                        await this._dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_CUSTOMER_NAME_REQUIRED_MESSAGE, false);
                        return;
                    case TimeClockValidationResultCode.CustomerSignatureRequired:
                        await this._dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_CUSTOMER_SIGNATURE_REQUIRED_MESSAGE, false);
                        return;
                    case TimeClockValidationResultCode.HasDraftIncidentReport:
                        await this._dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_CLOCKOUT_HAVE_DRAFT_INCIDENT_REPORT_MESSAGE, false);
                        return;
                    case TimeClockValidationResultCode.GPSNotEnabled:
                        await this._dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMECLOCK_NEEDS_GPS_MESSAGE, false);
                        return;
                    case TimeClockValidationResultCode.UsingMockLocation:
                        await RequestAddMobileTimeClockLog(MobileTimeClockLogType.MockLocation,
                            MobileTimeClockActionType.ClockOut, EmployeeScheduleShift.TimeSheetEntry.LocationId,
                            timeClockValidationResult.Site, null);
                        Microsoft.AppCenter.Analytics.Analytics.TrackEvent(
                               Constants.ANALYTICS_MOBILETIMECLOCK_ISMOCKLOCATION_KEY, new Dictionary<string, string>() {
                                   { "Employee Email", UserDefaultsManager.CurrentUserEmail }});
                        await this._dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMECLOCK_MOCK_LOCATION_DETECTED_MESSAGE, false);
                        return;
                    case TimeClockValidationResultCode.GPSPositionIsNull:
                        await this._dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMECLOCK_NEEDS_HIGH_GPS_ACCURACY_MESSAGE, false);
                        return;
                    case TimeClockValidationResultCode.TimeSheetNoteRequired:
                        await this._dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMECLOCK_NO_TIMESHEETNOTE_MESSAGE, false);
                        return;
                    case TimeClockValidationResultCode.TimeSheetEntryNull:
                        await this._dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE, false);
                        return;
                    case TimeClockValidationResultCode.TimeClockEntryNull:
                        await this._dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE, false);
                        return;
                    case TimeClockValidationResultCode.DeviceTimeTampered:
                        var timeClockArguments =
                                    MobileTimeClockUtility.GenerateDeviceTamperedArguments(timeClockValidationResult.Site);
                        await RequestAddMobileTimeClockLog(MobileTimeClockLogType.DeviceTimeTampered, MobileTimeClockActionType.ClockOut,
                            EmployeeScheduleShift.TimeSheetEntry.LocationId, timeClockValidationResult.Site, timeClockArguments);
                        await this._dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_TIMECLOCK_DEVICE_TIME_TAMPERED_MESSAGE, Constants.ALERTVIEW_OK, false);
                        return;
                    case TimeClockValidationResultCode.Success:
                    default:
                        // Only the off-site confirmation is asked here; an end-time choice is
                        // never offered, because there is no published end time to choose.
                        foreach (var userValidationCode in timeClockValidationResult.TimeClockUserValidationResultCodes)
                        {
                            if (userValidationCode == TimeClockUserValidationResultCode.UserValidatesOffSiteClockOut)
                            {
                                bool response = await this._dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_TIMECLOCK_OFFSITE_TITLE, Constants.ALERTVIEW_TIMECLOCK_OFFSITE_CLOCKOUT_MESSAGE, Constants.ALERTVIEW_YES, Constants.ALERTVIEW_NO, false);
                                if (!response)
                                    return;
                            }
                        }
                        // The same photo rule as the published path applies: no photo is taken
                        // when the manager-approval button applies.
                        if (!IsSubmitToManagerForApprovalButtonShown && CachedData.Instance.CompanyConfig.MobilePhotoCaptureEnabled == true)
                        {
                            var isPhotoCaptured = await CapturePhoto();
                            if (!isPhotoCaptured)
                                return;
                        }
                        // The off-site arguments come in a different order than in
                        // RequestScheduledClockOut, and there is no end-time choice. A returned id
                        // of zero skips the wage advance step.
                        int timeClockId = await RequestUnscheduleShiftClockOut(timeClockValidationResult.IsSiteValidForCheckingPosition, timeClockValidationResult.IsClockOutOffSite, timeClockValidationResult.TimeClockOffSiteType, timeClockValidationResult.Site, false, signatureByteArray, customerSignatureByteArray, PhotoByteArray);
                        if (timeClockId != 0)
                        {
                            wageAdvancementConfiguration = await _companyService.GetCompanyConfig("EnableWageAdvancement");
                            if (wageAdvancementConfiguration != null && wageAdvancementConfiguration.ToBooleanValue())
                            {
                                employeeClockOutFund = await _wageAdvancementService.AddFundWithTimeClockEntryId(timeClockId);
                            }
                        }
                        isSuccess = true;
                        break;
                }
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowDisplayAlertView(
                    Constants.ALERTVIEW_FAILED_TITLE,
                    Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE,
                    Constants.ALERTVIEW_OK,
                    false);
            }
            catch (GalbeRio.Client.BaseHttpClient.APIVersion2.ApiValidationException ex)
            {
                // The same rule as the published path: an invalid virtual account setup counts as
                // a completed clock-out and adds a notice to the success message.
                if (ex.GetFirstErrorCode() == GalbeRio.Client.BaseHttpClient.APIVersion2.ErrorCode.InvalidVirtualAccountSetup)
                {
                    hasInvalidVirtualAccountSetup = true;
                    isSuccess = true;
                    return;
                }
                await _dialogService.ShowFailedDisplayAlertView(ex.GetFirstErrorMessage(), false);
            }
            catch (Exception ex)
            {
                isSuccess = false;
                MobileTimeClockUtility.TrackError(ex, timeClockValidationResult?.Site, EmployeeScheduleShift, "MobileTimeClockViewModel.ClockOutUnscheduledShift");
            }
            finally
            {
                if (isSuccess != null && isSuccess  == true)
                {
                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent(
                                   Constants.ANALYTICS_MOBILETIMECLOCK_CLOCKOUT_SUCCESS_KEY, new Dictionary<string, string>() {
                                   { "Employee Email", UserDefaultsManager.CurrentUserEmail }});
                    string successMessage = CachedData.Instance.CurrentEmployee.IsSubcontract &&
                                   CachedData.Instance.CompanyConfig.ShowSubcontractorToStaff
                        ? string.Format(Constants.ALERTVIEW_SUCCESS_CLOCKOUT_SUBCONTRACTOR_MESSAGE, CachedData.Instance.CurrentEmployee.SubcontractName)
                        : Constants.ALERTVIEW_SUCCESS_CLOCKOUT_MESSAGE;
                    if (wageAdvancementConfiguration != null && wageAdvancementConfiguration.ToBooleanValue() && employeeClockOutFund != null)
                    {
                        successMessage = $"{successMessage} This shift qualifies for wage advance ${employeeClockOutFund.Amount:F2} available";
                    }
                    if (hasInvalidVirtualAccountSetup)
                    {
                        successMessage = $"{successMessage} {Constants.ALERTVIEW_TIMECLOCK_HAS_INVALID_VIRTUAL_ACCOUNT_SETUP_MESSAGE}";
                    }
                    // The welfare check is cleared only on success, right before the user sees the
                    // message.
                    WelfareCheckManager.GetInstance().ClearWelfareCheck();
                    await _dialogService.ShowDisplayAlertView(
                       Constants.ALERTVIEW_SUCCESS_TITLE,
                       successMessage,
                       Constants.ALERTVIEW_OK,
                       false);
                    if (IsPagePresent)
                    {
                        await ClosePage();
                    }
                }
                if (isSuccess != null && isSuccess  == false)
                {
                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent(
                                   Constants.ANALYTICS_MOBILETIMECLOCK_CLOCKOUT_FAILED_KEY, new Dictionary<string, string>() {
                                   { "Employee Email", UserDefaultsManager.CurrentUserEmail }});
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _dialogService.ShowDisplayAlertView(
                            Constants.ALERTVIEW_FAILED_TITLE,
                            Constants.ALERTVIEW_FAILED_MESSAGE,
                            Constants.ALERTVIEW_OK,
                            false);
                    });
                }
                IsBusy = false;
            }
        }

        /// <summary>
        /// Refreshes the shift list from the server for the current employee and company, keeping
        /// only shifts marked available for clock-in. Errors are reported to crash tracking without
        /// an alert.
        /// </summary>
        private async Task RequestTimeClockDetails()
        {
            try
            {
                IsBusy = true;

                var employeeID = UserDefaultsManager.CurrentUserEmployeeId;
                var companyId = UserDefaultsManager.CurrentUserCompanyId;

                MobileTimeClockContext context = await _timeClockService.GetEmployeeScheduleWithTimeClock(employeeID, companyId);

                // This filter uses the server's availability flag rather than the type rules the
                // constructor applies, so the refreshed list can differ from the initial one.
                ScheduleShifts = context.EmployeeSchedules.Where(s => s.IsAvailableForClockIn)
                    .ToList();

                // With exactly one shift it is selected. With any other count the previous
                // selection is kept, even if that shift is no longer in the new list.
                if (ScheduleShifts.Count == 1)
                    EmployeeScheduleShift = ScheduleShifts.FirstOrDefault();
            }
            catch (Exception ex)
            {
                Dictionary<string, string> properties = new Dictionary<string, string>()
                {
                    { Constants.ANALYTICS_METHOD_KEY, "MobileTimeClockViewModel.RequestTimeClockDetails" }
                };
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, properties);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Builds the clock-in request from the selected shift's published schedule and sends it
        /// with the signature and photo bytes. The caller must have set CurrentPosition to a real
        /// fix when isSiteValidForCheckingPosition is true.
        /// </summary>
        public async Task RequestClockIn(DateTime dateTimeNow, byte[] signatureByteArray, bool usePublishedShiftStartTime, byte[] photoByteArray,
            bool isSiteValidForCheckingPosition, TimeClockOffSiteType timeClockOffSiteType, PositionModel scheduleShiftPosition, bool? hasRecognizedPolicyDocument)
        {
            // For example, a published start of 09:00 and a tap at 08:40 records 09:00 when the
            // user picked the start time, and 08:40 otherwise.
            DateTime time = usePublishedShiftStartTime ? EmployeeScheduleShift.EmployeeSchedule.StartTime : dateTimeNow;

            var timeSheetNote = new TimeSheetNote()
            {
                Source = TimeSheetNoteSource.MobileTimeClockClockIn,
                Note = TimeSheetNoteString,
                CreatedBy = UserDefaultsManager.CurrentUserEmployeeId
            };
            // The timesheet note, the custom ID answers and the Questions chosen by the question
            // forms all travel in the same request.
            AddClockEntryDto addClockEntry = new AddClockEntryDto()
            {
                PositionId = EmployeeScheduleShift.EmployeeSchedule.PositionId,
                LocationId = EmployeeScheduleShift.EmployeeSchedule.LocationId,
                SitePositionId = EmployeeScheduleShift.EmployeeSchedule.SitePositionId,
                PublishedShiftId = EmployeeScheduleShift.EmployeeSchedule.PublishedShiftId,
                TimeSheetNote = timeSheetNote,
                CustomIDAnswers = CustomIDAnswers,
                Entry = new TimeClockEntryDto()
                {
                    EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                    EntryType = TimeClockEntryType.Work,
                    InEnteredById = UserDefaultsManager.CurrentUserEmployeeId,
                    TimeIn = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second),
                    HasRecognizedPolicyDocument = hasRecognizedPolicyDocument
                },
                Questions = this.Questions
            };

            // GPS fields are filled only for sites that were range-checked, so a site without
            // coordinates or a distance limit gets no in-coordinates.
            if (isSiteValidForCheckingPosition)
            {
                addClockEntry.Entry.InLatitude = CurrentPosition.Latitude;
                addClockEntry.Entry.InLongitude = CurrentPosition.Longitude;
                // The cast drops the fraction of the accuracy; for example, 12.9 metres is sent as
                // 12.
                addClockEntry.Entry.ErrorAccuracy = (int)CurrentPosition.Accuracy;
                addClockEntry.Entry.GPSTimeStamp = CurrentPosition.Timestamp.LocalDateTime;
            }
            var currentDateTime = DateTime.Now;
            addClockEntry.Entry.DeviceTime = new DateTime(currentDateTime.Year, currentDateTime.Month, currentDateTime.Day, currentDateTime.Hour, currentDateTime.Minute, currentDateTime.Second);
            // The device identifier comes from the platform implementation registered with
            // DependencyService.
            addClockEntry.Entry.DeviceId = DependencyService.Get<IDeviceController>().GetIdentifier();
            // IsOffSite is derived from the type, so None always sends false and any other type
            // sends true.
            addClockEntry.Entry.IsOffSite = timeClockOffSiteType != TimeClockOffSiteType.None;
            addClockEntry.Entry.OffSiteType = timeClockOffSiteType;
            addClockEntry.Entry.IsSignatureEnabled = scheduleShiftPosition.IsSignatureTimeClockEnabled;
            addClockEntry.Entry.IsPhotoCaptureEnabled = CachedData.Instance.CompanyConfig.MobilePhotoCaptureEnabled;
            addClockEntry.Entry.SiteMaxDistanceThreshold = scheduleShiftPosition.MobileTimeClockMaxDistance;
            addClockEntry.Entry.SiteLatitude = scheduleShiftPosition.Latitude;
            addClockEntry.Entry.SiteLongitude = scheduleShiftPosition.Longitude;
            // Records the published shift window. For example, a shift from 09:00 to 17:00 is sent
            // as the start and end, each in the day-month-year-time format constant, joined by a
            // hyphen.
            addClockEntry.Entry.PSDetails = $"{EmployeeScheduleShift.EmployeeSchedule.StartTime.ToString(Constants.DEFAULT_DAY_MONTH_YEAR_TIME_FORMAT)}-{EmployeeScheduleShift.EmployeeSchedule.EndTime.ToString(Constants.DEFAULT_DAY_MONTH_YEAR_TIME_FORMAT)}";
            addClockEntry.Entry.IsPolicyDocumentEnabled = CachedData.Instance.CompanyConfig.EnablePolicyDocuments;
            addClockEntry.Entry.IsPolicyDocumentDisclaimerEnabled = CachedData.Instance.CompanyConfig.EnableDisclaimerOnMobileTimeClock;
            await _timeClockService.AddTimeClockEntry(addClockEntry, signatureByteArray, photoByteArray);
        }

        /// <summary>
        /// Sends a break entry for the selected shift, reading the position and location from the
        /// schedule when there is one and from the timesheet entry otherwise.
        /// </summary>
        public async Task RequestStartBreak(bool isSiteValidForCheckingPosition, TimeClockOffSiteType timeClockOffSiteType)
        {
            RequestType = MobileTimeClockRequestType.StartBreak;
            // A break has no published shift id for an unscheduled shift. The break time in is the
            // current time truncated to whole seconds.
            AddClockEntryDto addClockEntry = new AddClockEntryDto()
            {
                PositionId = EmployeeScheduleShift.EmployeeSchedule == null
                    ? EmployeeScheduleShift.TimeSheetEntry.PositionId
                    : EmployeeScheduleShift.EmployeeSchedule.PositionId,
                LocationId = EmployeeScheduleShift.EmployeeSchedule == null
                    ? EmployeeScheduleShift.TimeSheetEntry.LocationId
                    : EmployeeScheduleShift.EmployeeSchedule.LocationId,
                PublishedShiftId = EmployeeScheduleShift.EmployeeSchedule?.PublishedShiftId,
                CustomIDAnswers = CustomIDAnswers,
                Entry = new TimeClockEntryDto()
                {
                    EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                    EntryType = TimeClockEntryType.Break,
                    InEnteredById = UserDefaultsManager.CurrentUserEmployeeId,
                    TimeIn = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second)
                }
            };

            if (isSiteValidForCheckingPosition)
            {
                addClockEntry.Entry.InLatitude = CurrentPosition.Latitude;
                addClockEntry.Entry.InLongitude = CurrentPosition.Longitude;
                addClockEntry.Entry.ErrorAccuracy = (int)CurrentPosition.Accuracy;
                addClockEntry.Entry.GPSTimeStamp = CurrentPosition.Timestamp.LocalDateTime;
            }
            var currentDateTime = DateTime.Now;
            addClockEntry.Entry.DeviceTime = new DateTime(currentDateTime.Year, currentDateTime.Month, currentDateTime.Day, currentDateTime.Hour, currentDateTime.Minute, currentDateTime.Second);
            addClockEntry.Entry.DeviceId = DependencyService.Get<IDeviceController>().GetIdentifier();
            addClockEntry.Entry.IsOffSite = timeClockOffSiteType != TimeClockOffSiteType.None;
            addClockEntry.Entry.OffSiteType = timeClockOffSiteType;

            // Linking the break to the timesheet entry ties it to the shift's time sheet whenever
            // that entry is present.
            if (EmployeeScheduleShift.TimeSheetEntry != null)
            {
                addClockEntry.Entry.TimeSheetEntryId = EmployeeScheduleShift.TimeSheetEntry.Id;
            }

            await _timeClockService.MobileTimeClockStartBreak(addClockEntry);
        }

        /// <summary>
        /// Ends the break by closing every break entry that has no time out yet, in the selected
        /// shift's own entry list, and sends those entries to the service.
        /// </summary>
        public async Task RequestEndBreak(bool isSiteValidForCheckingPosition, TimeClockOffSiteType timeClockOffSiteType)
        {
            RequestType = MobileTimeClockRequestType.EndBreak;
            // The entries are read from the timesheet entry directly for an unscheduled shift, and
            // through the schedule for a published one. Only break entries without a TimeOut
            // qualify.
            List<TimeClockEntryDto> breakEntries = (EmployeeScheduleShift.EmployeeSchedule == null)
                ? EmployeeScheduleShift.TimeSheetEntry.TimeClockEntries.Where(tce =>
                        !tce.TimeOut.HasValue && tce.EntryType == TimeClockEntryType.Break)
                    .ToList()
                : EmployeeScheduleShift.EmployeeSchedule.TimeSheetEntry.TimeClockEntries.Where(tce =>
                        !tce.TimeOut.HasValue && tce.EntryType == TimeClockEntryType.Break)
                    .ToList();

            // The entries are changed in place, so the shift's cached entry list also shows them
            // as closed after the request.
            foreach (var breakEntry in breakEntries)
            {
                breakEntry.TimeOut = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
                    DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                breakEntry.OutEnteredById = UserDefaultsManager.CurrentUserEmployeeId;

                if (isSiteValidForCheckingPosition)
                {
                    breakEntry.OutLatitude = CurrentPosition.Latitude;
                    breakEntry.OutLongitude = CurrentPosition.Longitude;
                    breakEntry.ErrorAccuracy = (int)CurrentPosition.Accuracy;
                    breakEntry.GPSTimeStamp = CurrentPosition.Timestamp.LocalDateTime;
                }

                var currentDateTime = DateTime.Now;
                breakEntry.DeviceTime = new DateTime(currentDateTime.Year, currentDateTime.Month, currentDateTime.Day, currentDateTime.Hour, currentDateTime.Minute, currentDateTime.Second);
                breakEntry.DeviceId = DependencyService.Get<IDeviceController>().GetIdentifier();
                breakEntry.IsOffSite = timeClockOffSiteType != TimeClockOffSiteType.None;
                breakEntry.OffSiteType = timeClockOffSiteType;
            }

            // When no open break is found, an empty list is sent.
            await _timeClockService.MobileTimeClockEndBreak(breakEntries);
        }

        /// <summary>
        /// Records a time clock anomaly, such as mock location, out of range or device time, with
        /// the user's and the site's coordinates. The customerId parameter receives the location id
        /// at every call site here.
        /// </summary>
        public async Task RequestAddMobileTimeClockLog(MobileTimeClockLogType mobileTimeClockLogType,
                                                        MobileTimeClockActionType mobileTimeClockActionType,
                                                        int customerId, PositionModel site, Dictionary<string, string> arguments)
        {
            // Failures are only reported to crash tracking, so the caller's alert still appears
            // even when the log cannot be sent.
            try
            {
                IsBusy = true;
                // The user coordinates come from CurrentPosition as it stands. For the device-time
                // log that is still the cached reading, because no fresh fix has been taken yet.
                await _timeClockService.AddMobileTimeClockLog(null, customerId, site.Id,
                      new Coordinates() { Latitude = CurrentPosition.Latitude, Longitude = CurrentPosition.Longitude },
                      new Coordinates() { Latitude = site.Latitude, Longitude = site.Longitude },
                        mobileTimeClockActionType, mobileTimeClockLogType, arguments);
            }
            catch (Exception ex)
            {
                Dictionary<string, string> properties = new Dictionary<string, string>()
                {
                    { Constants.ANALYTICS_METHOD_KEY, "MobileTimeClockUnschedule.RequestUnscheduleClockIn" }
                };
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, properties);
            }
            finally
            {
                // Clears IsBusy on exit. Every caller here returns right after logging, so the
                // command does not continue in a non-busy state.
                IsBusy = false;
            }
        }

        /// <summary>
        /// The time clock update is broadcast before the modal is popped, so subscribers refresh
        /// while this page is closing.
        /// </summary>
        private async Task ClosePage()
        {
            MessagingCenter.Send<object>(this, Constants.MessagingCenterKey.SliderTimeClockUpdate.ToString());
            await this._navigationService.PopModalAsync();
        }

        /// <summary>
        /// Shows the company question list as the Covid form, but only for a shift awaiting
        /// clock-in (or one with the NoShiftWithGPSState type) when the first company question has
        /// the Covid category. It returns whether the form was shown, so the setter knows whether
        /// to try the custom form.
        /// </summary>
        private bool ShowCovidQuestionForm()
        {
            if (EmployeeScheduleShift == null)
            {
                this.IsQuestionViewShow = false;
                return false;
            }

            // Shifts already running never show clock-in questions, so the view is hidden for
            // them.
            if (_employeeScheduleShift.EmployeeScheduleType != EmployeeScheduleType.PublishedShiftClockIn &&
                _employeeScheduleShift.EmployeeScheduleType != EmployeeScheduleType.NoShiftWithGPSState)
            {
                this.IsQuestionViewShow = false;
                return false;
            }

            if (CompanyQuestions.Count == 0)
            {
                this.IsQuestionViewShow = false;
                return false;
            }

            // Only the first question's category is checked. For example, a list whose first
            // question is a Covid question shows the whole list, even if later questions have
            // other categories.
            if (CompanyQuestions[0].QuestionCategoryId != QuestionCategory.CovidClockInQuestion)
            {
                IsQuestionViewShow = false;
                return false;
            }

            // Questions is what RequestClockIn sends, so the question form must have set it before
            // the clock-in is submitted.
            this.Questions = this.CompanyQuestions;
            this.IsQuestionViewShow = true;

            return true;
        }

        /// <summary>
        /// Shows custom clock-in questions for a shift awaiting clock-in when the first company
        /// question has the custom category. It is called only after the Covid form declines.
        /// </summary>
        private void ShowCustomQuestionForm()
        {
            if (this.CompanyQuestions.Count == 0)
            {
                this.IsQuestionViewShow = false;
                return;
            }

            // The same type rule as the Covid form applies: only a shift awaiting clock-in, or the
            // NoShiftWithGPSState type, gets clock-in questions.
            if (_employeeScheduleShift.EmployeeScheduleType != EmployeeScheduleType.PublishedShiftClockIn && _employeeScheduleShift.EmployeeScheduleType != EmployeeScheduleType.NoShiftWithGPSState)
            {
                this.IsQuestionViewShow = false;
                return;
            }

            if (CompanyQuestions[0].QuestionCategoryId != QuestionCategory.CustomClockInQuestions)
            {
                IsQuestionViewShow = false;
                return;
            }

            // Questions attached to the shift's schedule take precedence. For example, a schedule
            // with two custom questions shows those two instead of the company list.
            if (this.EmployeeScheduleShift.EmployeeSchedule.CustomQuestion.Count > 0)
            {
                this.Questions = this.EmployeeScheduleShift.EmployeeSchedule.CustomQuestion;
            }
            else
            {
                this.Questions = this.CompanyQuestions;
            }

            this.IsQuestionViewShow = true;
        }

        /// <summary>
        /// Collects the details stored with an out-of-range log: the distance to the site, the site
        /// limit, the fix accuracy, the fix time and whether the geolocator is listening. All
        /// values are converted to strings.
        /// </summary>
        private Dictionary<string, string> GenerateOutOfRangeArguments(PositionModel scheduleShiftPosition)
        {
            // The site position is built from the site's coordinates, passed with longitude first
            // as ConstructPosition takes them, so the distance can be measured against
            // CurrentPosition.
            var scheduleShiftGeoPosition = GeolocatorManager.ConstructPosition(scheduleShiftPosition.Longitude, scheduleShiftPosition.Latitude);
            var distance = _geolocatorManager.GetDistance(CurrentPosition, scheduleShiftGeoPosition);

            // Values use the default ToString, so their number and date formats follow the device
            // culture.
            var timeClockArguments = new Dictionary<string, string>
            {
                { "DistanceFromSite" , distance.ToString()},
                { "SiteMaxDistanceThreshold" , scheduleShiftPosition.MobileTimeClockMaxDistance.ToString()},
                { "Accuracy", CurrentPosition.Accuracy.ToString() },
                { "GPSTimeStamp", CurrentPosition.Timestamp.ToLocalTime().ToString()},
                { "IsGPSListening", CrossGeolocator.Current.IsListening.ToString() }
            };
            return timeClockArguments;
        }

        /// <summary>
        /// Creates one blank answer for each custom ID the shift's position has enabled.
        /// ClockInCommand then requires every answer to be filled before the clock-in is sent.
        /// </summary>
        private void SetCustomID()
        {
            // Custom IDs are collected only at clock-in, and only when the company has enabled
            // them; otherwise the list stays empty as the setter left it.
            if (CachedData.Instance.CompanyConfig.EnableCustomId && EmployeeScheduleShift.EmployeeScheduleType == EmployeeScheduleType.PublishedShiftClockIn)
            {
                // Disabled configurations are skipped. Each enabled one keeps its multi-value id
                // and its display value, which becomes the field name in the required-answer
                // message.
                this.CustomIDAnswers = EmployeeScheduleShift.EmployeeSchedule.PositionCustomIDConfigurations.Where(pcc => pcc.IsEnabled).Select(pcc => new CustomIDAnswer()
                {
                    CompanyConfigMultiValuesId = pcc.CompanyConfigMultiValuesID,
                    Value = pcc.Value,
                    Answer = ""
                }).ToList();
            }
        }
        #endregion
    }
}
