/*
 * Drives clocking in to a site without a scheduled shift. The constructor gets its services and
 * then queues work on the main thread. That work loads the customers, which also builds blank
 * custom ID answers, and afterwards decides whether the company-level COVID questions appear.
 * Picking a customer rebuilds the site list. Picking a site refreshes signature visibility, that
 * site's custom ID answers and the question form. ClockInCommand walks a fixed chain of checks and
 * stops at the first one that fails, with an alert and sometimes a server log. If every check
 * passes, it hands CurrentPosition, the signature and the photo to RequestUnscheduleClockIn, which
 * builds and sends the entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Position = Plugin.Geolocator.Abstractions.Position;
using Xamarin.Forms;
using GalbeRio.Client;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Interfaces;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.Exceptions;
using GalbeRio.Common.Models.Question;
using GalbeRio.Common.Models.TimeClock;
using GalbeRio.CustomNavigationService;
using GalbeRio.Helpers;
using GalbeRio.UtilityClass;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using GalbeRio.Views.Common.MobileTimeClockv2.View;

namespace GalbeRio.Views.Common.MobileTimeClockv2.ViewModel
{
    /// <summary>
    /// Chooses which LoadingMessage text goes with the busy indicator. Setting the
    /// MobileTimeClockUnscheduleRequestType property raises a change for LoadingMessage as well.
    /// </summary>
    public enum MobileTimeClockUnscheduleRequestType
    {
        /// <summary>
        /// All type of Page loading request for "LoadingMessage" property
        /// </summary>
        GettingDetails,
        /// <summary>
        /// Clock In Request for "LoadingMessage" property
        /// </summary>
        ClockIn
    }

    /// <summary>
    /// IsBusy is raised while locations load and while a clock-in runs, and the request type picks
    /// the loading text for each. The question form, the custom ID answers and CurrentPosition are
    /// all shared between the property setters and the clock-in command.
    /// </summary>
    public class MobileTimeClockUnscheduleViewModel : BaseMobileTimeClockViewModel
    {
        #region Private Variables
        /// <summary>
        /// Backing list for Customers. Writing this public field directly skips the change
        /// notification, so bound pickers would not refresh.
        /// </summary>
        public List<AssignedLocationModel> _customers = new List<AssignedLocationModel>();
        /// <summary>
        /// Backing field for SelectedCustomer. Writing it directly skips the Sites notification, so
        /// the site picker would keep the old customer's sites.
        /// </summary>
        public AssignedLocationModel _selectedCustomer;
        PositionModel _selectedSite;
        /// <summary>
        /// Only the property setter also notifies LoadingMessage, so the value should be set
        /// through MobileTimeClockUnscheduleRequestType.
        /// </summary>
        MobileTimeClockUnscheduleRequestType _mobileTimeClockUnscheduleRequestType;
        /// <summary>
        /// Sent as the note text of the TimeSheetNote built in RequestUnscheduleClockIn. It starts
        /// empty rather than null.
        /// </summary>
        string _timeSheetNote = string.Empty;
        /// <summary>
        /// Both question-form methods read Count and the first element, so this list must not be
        /// null. An empty list hides the question view.
        /// </summary>
        List<Question> _companyQuestions = new List<Question>();
        TimeClockUnscheduledPresentedType _presentedType;
        /// <summary>
        /// Backing field for IsQuestionViewShow, which is set by both question-form methods.
        /// </summary>
        bool _isQuestionViewShow;
        #endregion

        /// <summary>
        /// The questions list passed in decides, through its first element's category, which
        /// question form is used.
        /// </summary>
        public MobileTimeClockUnscheduleViewModel(TimeClockUnscheduledPresentedType presentType, IDialogService dialogService, List<Question> questions)
        {
            // Going through the property also raises IsCloseButtonVisible, so a modal presentation
            // shows the close button from the start.
            PresentedType = presentType;
            _timeClockService = DependencyService.Get<ITimeClockService>();
            _locationService = DependencyService.Get<ILocationsService>();
            _dialogService = dialogService;
            // Must be set before the queued work below runs, because ShowCovidQuestionForm reads
            // it.
            CompanyQuestions = questions;

            // The queued work runs after the constructor returns. The COVID form is decided only
            // once the location request has finished, even if that request failed and was
            // reported.
            Device.BeginInvokeOnMainThread(async () => {
                await RequestTimeClockLocations();
                ShowCovidQuestionForm();
            });


            // Listening is started only when the shared geolocator is not already listening, so a
            // running listener is not started twice.
            if (!CrossGeolocator.Current.IsListening)
            {
                DependencyService.Get<IBackgroundTasks>().StartLocationListening();
            }
        }

        #region Properties
        /// <summary>
        /// Used to show failed dialog
        /// </summary>
        public EventHandler<string> ShowFailedDialog;
        /// <summary>
        /// Set from MobileTimeClockv2 , view model initialization
        /// </summary>
        public bool IsPagePresent = false;
        /// <summary>
        /// To send to the server
        /// </summary>
        public Position CurrentPosition = null;
        /// <summary>
        /// Used only by ClosePage to pop the modal page.
        /// </summary>
        private NavigationService _navigationService = new NavigationService();
        /// <summary>
        /// Raising Sites makes the site picker read the new customer's positions again. The
        /// selected site is not changed here.
        /// </summary>
        public AssignedLocationModel SelectedCustomer
        {
            get => _selectedCustomer;
            set
            {
                _selectedCustomer = value;
                OnPropertyChanged(nameof(SelectedCustomer));
                OnPropertyChanged(nameof(Sites));
            }
        }

        public List<AssignedLocationModel> Customers
        {
            get => _customers;
            set
            {
                _customers = value;
                OnPropertyChanged(nameof(Customers));
            }
        }

        /// <summary>
        /// Builds a new list on every read, sorted by position name; for example, positions named
        /// "North" and "East" come back as "East", "North". With no customer chosen the list is
        /// empty, not null.
        /// </summary>
        public List<PositionModel> Sites
        {
            get
            {
                if (SelectedCustomer == null)
                {
                    return new List<PositionModel>();
                }

                return SelectedCustomer.Positions.OrderBy(p => p.Name).ToList();
            }
        }

        /// <summary>
        /// The three notifications come before ShowCustomQuestionForm, so signature visibility and
        /// the custom ID answers follow the new site even when the question form then changes
        /// Questions.
        /// </summary>
        public PositionModel UnsheduleSelectedSite
        {
            get => _selectedSite;
            set
            {
                _selectedSite = value;
                OnPropertyChanged(nameof(UnsheduleSelectedSite));
                OnPropertyChanged(nameof(IsSignatureShown));
                OnPropertyChanged(nameof(SelectedCustomIDAnswers));
                ShowCustomQuestionForm();
            }
        }

        /// <summary>
        /// Used to show hide signature section on unschedule clockin
        /// </summary>
        /// /// <value><c>true</c> if is signature shown; otherwise, <c>false</c>.</value>
        public bool IsSignatureShown
        {
            get
            {
                if (UnsheduleSelectedSite == null)
                {
                    return false;
                }

                return UnsheduleSelectedSite.IsSignatureTimeClockEnabled;
            }
        }

        public string TimeSheetNote
        {
            get => _timeSheetNote;
            set
            {
                _timeSheetNote = value;
                OnPropertyChanged(nameof(TimeSheetNote));
            }
        }

        /// <summary>
        /// Both the location request and the clock-in set this before working, so the loading text
        /// matches the request in progress.
        /// </summary>
        public MobileTimeClockUnscheduleRequestType MobileTimeClockUnscheduleRequestType
        {
            get => _mobileTimeClockUnscheduleRequestType;
            set
            {
                _mobileTimeClockUnscheduleRequestType = value;
                OnPropertyChanged(nameof(MobileTimeClockUnscheduleRequestType));
                OnPropertyChanged(nameof(LoadingMessage));
            }
        }

        /// <summary>
        /// Sheet height grows by 0.1 per question on top of 0.15 and is capped at 0.65. For
        /// example, 3 questions give 0.15 + 0.3 = 0.45, and 6 questions give 0.75, which is capped
        /// to 0.65. Questions must not be null when this is read.
        /// </summary>
        public Rectangle QuestionSheetBounds
        {
            get
            {
                double basePercentage = 0.15;
                double perQuestionPercentage = 0.1;
                double maxPercenatge = 0.65;

                double addedPercentage = basePercentage + (perQuestionPercentage * Questions.Count);

                addedPercentage = addedPercentage > maxPercenatge ? maxPercenatge : addedPercentage;

                return new Rectangle(0, 1, 1, addedPercentage);
            }
        }

        /// <summary>
        /// split by relevant site ids using LINQ
        /// SelectedCustomIDAnswers
        /// </summary>
        /// <value>The selected custom ID answers.</value>
        public List<CustomIDAnswer> SelectedCustomIDAnswers
        {
            get
            {
                if (UnsheduleSelectedSite == null)
                {
                    return new List<CustomIDAnswer>();
                }

                return CustomIDAnswers.Where(c => c.PositionID == UnsheduleSelectedSite.Id).ToList();
            }
        }

        /// <summary>
        /// TimeClockUnscheduledPresentedType , Used to show and close model accord to modal and page
        /// </summary>
        /// <value>The type of the presented.</value>
        public TimeClockUnscheduledPresentedType PresentedType
        {
            get => _presentedType;
            set
            {
                _presentedType = value;
                OnPropertyChanged(nameof(PresentedType));
                OnPropertyChanged(nameof(IsCloseButtonVisible));
            }
        }

        /// <summary>
        /// Only a Modal presentation shows the close button. Any other presented type hides it.
        /// </summary>
        public bool IsCloseButtonVisible
        {
            get => PresentedType == TimeClockUnscheduledPresentedType.Modal;
        }

        public List<Question> CompanyQuestions
        {
            get => _companyQuestions;
            set
            {
                _companyQuestions = value;
                OnPropertyChanged(nameof(CompanyQuestions));
            }
        }

        /// <summary>
        /// Bound visibility of the question sheet, switched by ShowCovidQuestionForm and
        /// ShowCustomQuestionForm.
        /// </summary>
        public bool IsQuestionViewShow
        {
            get => _isQuestionViewShow;
            set
            {
                _isQuestionViewShow = value;
                OnPropertyChanged(nameof(IsQuestionViewShow));
            }
        }

        #endregion
        #region Commands

        /// <summary>
        /// Gets the clock in command.
        /// </summary>
        /// <value>The clock in command.</value>
        public ICommand ClockInCommand
        {
            get
            {
                // A new Command is created on every read of the property. Each run is independent
                // and keeps no state of its own, apart from the fields it writes.
                return new Command(async () =>
                {
                    // Three states: null means the run stopped at a check or lost its connection,
                    // so no summary alert is shown. True means the entry was sent, and false means
                    // an unexpected exception.
                    bool? isSuccess = null;
                    // The finally block clears IsBusy, so every early return below also ends the
                    // busy state.
                    IsBusy = true;
                    MobileTimeClockUnscheduleRequestType = MobileTimeClockUnscheduleRequestType.ClockIn;
                    // Starts from the cached GPS reading, so logs written before a fresh fix (such
                    // as device-time tampering) still have a position. A site with coordinates
                    // replaces it further down.
                    CurrentPosition = CachedData.Instance.MobilePositionGPS;
                    TimeClockOffSiteType timeClockOffSiteType = TimeClockOffSiteType.None;

                    try
                    {
                        // The checks run in a fixed order. Each failure shows its own alert and
                        // returns, leaving isSuccess null.
                        if (SelectedCustomer == null)
                        {
                            await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_TIMECLOCK_NO_CUSTOMER_MESSAGE, Constants.ALERTVIEW_OK);
                            return;
                        }

                        if (UnsheduleSelectedSite == null)
                        {
                            await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_TIMECLOCK_NO_SITE_MESSAGE, Constants.ALERTVIEW_OK);
                            return;
                        }

                        // Every custom ID answer of the chosen site must be filled in. An empty
                        // Answer string counts as missing.
                        if (SelectedCustomIDAnswers.Count > 0)
                        {
                            var answersFiltered = SelectedCustomIDAnswers.Where(c => c.Answer.Length == 0).ToList();
                            if (answersFiltered.Count > 0)
                            {
                                var customIDsFieldMessageList = answersFiltered.Select(a => a.Value).ToList();
                                // For example, one blank field with Value "PO" yields "PO "
                                // followed by the single-field message. Blanks named "PO" and
                                // "Job" are rejected below and instead yield "PO and Job" followed
                                // by the multiple-field message.
                                var customIDsFieldMessage = $"{string.Join(", ", customIDsFieldMessageList)} {Constants.ALERTVIEW_TIMECLOCK_CUSTOMID_ANSWER_REQUIRED_MESSAGE}";

                                if (customIDsFieldMessageList.Count > 1)
                                {
                                    customIDsFieldMessage = $"{string.Join(" and ", customIDsFieldMessageList)} {Constants.ALERTVIEW_TIMECLOCK_MULTIPLE_CUSTOMID_ANSWER_REQUIRED_MESSAGE}";
                                }

                                await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, customIDsFieldMessage, Constants.ALERTVIEW_OK);

                                return;
                            }
                        }

                        // Fetches the server-side position data for the chosen site. A null result
                        // stops the clock-in with the generic failure alert.
                        var locationData = await _locationService.GetMobileTimeClockPosition(UnsheduleSelectedSite.Id);
                        if (locationData == null)
                        {
                            await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_FAILED_MESSAGE, Constants.ALERTVIEW_OK);

                            return;
                        }

                        // The device-time check runs only when the server returned a local time. A
                        // tampered clock is logged, using the fetched location data and arguments,
                        // before the user is alerted.
                        if (locationData.LocalTime.HasValue)
                        {
                            if (MobileTimeClockUtility.IsDeviceTimeTampered(locationData.LocalTime.Value))
                            {
                                var argument = MobileTimeClockUtility.GenerateDeviceTamperedArguments(locationData);
                                await RequestAddMobileTimeClockLog(MobileTimeClockLogType.DeviceTimeTampered, MobileTimeClockActionType.ClockIn, SelectedCustomer.LocationId, locationData, argument);
                                await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_TIMECLOCK_DEVICE_TIME_TAMPERED_MESSAGE, Constants.ALERTVIEW_OK);
                                return;
                            }
                        }

                        // A site with a zero latitude, a zero longitude or no maximum distance
                        // skips every GPS check below. The flag is also passed on, so no device
                        // position is sent with the entry.
                        var isSiteValidForCheckingPosition = (UnsheduleSelectedSite.Longitude != 0 && UnsheduleSelectedSite.Latitude != 0 && UnsheduleSelectedSite.MobileTimeClockMaxDistance != null);

                        if (isSiteValidForCheckingPosition)
                        {
                            // GPS has to be switched on before a fresh reading is requested.
                            if (!await _geolocatorManager.IsGPSEnabledAsync())
                            {
                                await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_TIMECLOCK_NEEDS_GPS_MESSAGE, Constants.ALERTVIEW_OK);
                                return;
                            }

                            // The refetch helper may prompt the user and retry; its "{0} of 3"
                            // text is formatted by the helper with the attempt count. Failed,
                            // declined or NoGPSRecord results stop the clock-in without a further alert,
                            // since the helper has already spoken to the user.
                            var gPSRefetchItem = await GPSRefetchUtility.GetGPSLocation(_dialogService, GPSRefreshCounter, "Your location reading is too inaccurate. Do you want to proceed on saving using this location? Choosing 'No' will result to unsaved Timeclock. ", "({0} of 3) Your location reading is too inaccurate to record a timeclock.");
                            if (gPSRefetchItem.GPSStatus == GPSStatusEnum.Failed || gPSRefetchItem.GPSStatus == GPSStatusEnum.UserChooseNotToProceed || gPSRefetchItem.GPSStatus == GPSStatusEnum.NoGPSRecord)
                            {
                                return;
                            }

                            // From here on the refetched reading replaces the cached one, both for
                            // the logs and for the entry sent later.
                            CurrentPosition = gPSRefetchItem.Position;


                            if (CurrentPosition == null)
                            {
                                await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_TIMECLOCK_NEEDS_HIGH_GPS_ACCURACY_MESSAGE, Constants.ALERTVIEW_OK);
                                return;
                            }

                            // A mock location is logged and tracked, then refused. The user's
                            // position was already confirmed to be non-null above.
                            if (await _geolocatorManager.IsUsingMockLocation())
                            {
                                await RequestAddMobileTimeClockLog(MobileTimeClockLogType.MockLocation, MobileTimeClockActionType.ClockIn, null);
                                Analytics.TrackEvent(Constants.ANALYTICS_MOBILETIMECLOCK_ISMOCKLOCATION_KEY, new Dictionary<string, string> { { "Employee Email", UserDefaultsManager.CurrentUserEmail } });
                                await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_TIMECLOCK_MOCK_LOCATION_DETECTED_MESSAGE, Constants.ALERTVIEW_OK);
                                return;
                            }

                            // Out of range has two outcomes: GetTimeClockOffSiteType returns a
                            // defined type when the user may clock in off site after confirming,
                            // and None when the reading is too far, which is logged and
                            // refused.
                            if (!MobileTimeClockUtility.IsDistanceWithinTheRange(UnsheduleSelectedSite, CurrentPosition))
                            {
                                // Starts true so that a None off-site type falls through to
                                // the refusal branch; a confirmed off-site clock-in clears it and
                                // carries timeClockOffSiteType into the request.
                                var hasTimeClockLogs = true;
                                // The returned type is kept in the outer variable, so a confirmed
                                // off-site clock-in sends it to RequestUnscheduleClockIn and sets
                                // IsOffSite there.
                                timeClockOffSiteType = MobileTimeClockUtility.GetTimeClockOffSiteType(UnsheduleSelectedSite, CurrentPosition);
                                if (timeClockOffSiteType != TimeClockOffSiteType.None)
                                {
                                    // is inside distance between site max distance and 3 times max distance
                                    hasTimeClockLogs = false;
                                    // Answering No ends the clock-in with no further alert.
                                    // Answering Yes goes on to the signature step with the
                                    // off-site type still set.
                                    if (!await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_TIMECLOCK_OFFSITE_TITLE, Constants.ALERTVIEW_TIMECLOCK_OFFSITE_CLOCKIN_MESSAGE, Constants.ALERTVIEW_YES, Constants.ALERTVIEW_NO))
                                    {
                                        return;
                                    }
                                }

                                // if distance is outside max distance x 3, then user can't clock in
                                if (hasTimeClockLogs)
                                {
                                    var sitePosition = GeolocatorManager.ConstructPosition(UnsheduleSelectedSite.Longitude, UnsheduleSelectedSite.Latitude);
                                    var distance = _geolocatorManager.GetDistance(CurrentPosition, sitePosition);
                                    // Records how far the reading was from the site, the site's
                                    // threshold, the reading's accuracy and timestamp, and whether
                                    // the geolocator is listening, so the refused attempt can be
                                    // examined later.
                                    var argument = new Dictionary<string, string>()
                                    {
                                        {"DistanceFromSite", distance.ToString()},
                                        {"SiteMaxDistanceThreshold", UnsheduleSelectedSite.MobileTimeClockMaxDistance.ToString()},
                                        {"Accuracy", CurrentPosition.Accuracy.ToString()},
                                        {"GPSTimeStamp", CurrentPosition.Timestamp.ToLocalTime().ToString() },
                                        {"IsGPSListening", CrossGeolocator.Current.IsListening.ToString() }
                                    };
                                    await RequestAddMobileTimeClockLog(MobileTimeClockLogType.OutOfRange, MobileTimeClockActionType.ClockIn, argument);
                                    Analytics.TrackEvent(Constants.ANALYTICS_MOBILETIMECLOCK_OUTOFRANGE_FAILED_KEY, new Dictionary<string, string> { { "Employee Email", UserDefaultsManager.CurrentUserEmail } });
                                    await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_TIMECLOCK_OUTOFRANGE_CLOCKIN_MESSAGE, Constants.ALERTVIEW_OK);
                                    return;
                                }
                            }
                        }

                        // The signature is always read from the pad. A null result is only refused
                        // when the selected site requires a signature.
                        SignatureByteArray = await SignatureFromStream.Invoke();
                        if (UnsheduleSelectedSite.IsSignatureTimeClockEnabled && SignatureByteArray == null)
                        {
                            await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_SIGNATURE_REQUIRED_MESSAGE, Constants.ALERTVIEW_OK);
                            return;
                        }

                        // Photo capture runs only when the company config enables it. A false
                        // result from CapturePhoto ends the clock-in without a summary alert.
                        if (CachedData.Instance.CompanyConfig.MobilePhotoCaptureEnabled)
                        {
                            if (!await CapturePhoto())
                            {
                                return;
                            }
                        }

                        // Any exception from building or sending the entry goes to the catch
                        // blocks below, so isSuccess becomes true only after the send returns.
                        await RequestUnscheduleClockIn(isSiteValidForCheckingPosition, timeClockOffSiteType);
                        isSuccess = true;
                    }
                    catch (NoInternetException)
                    {
                        // isSuccess stays null here, so only this no-internet alert is shown and
                        // no success or failure event is tracked.
                        await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE, Constants.ALERTVIEW_OK);
                    }
                    catch (Exception ex)
                    {
                        // The crash report attaches the selected customer and site serialized as
                        // JSON text, so the failing selection can be seen with the error.
                        isSuccess = false;
                        Crashes.TrackError(
                          ex,
                          new Dictionary<string, string>
                          {
                            { Constants.ANALYTICS_METHOD_KEY, "MobileTimeClockUnschedule.ClockInCommand" }
                          },
                          ErrorAttachmentLog.AttachmentWithText(JsonConvert.SerializeObject(SelectedCustomer),
                                                                "Location.txt"),
                          ErrorAttachmentLog.AttachmentWithText(JsonConvert.SerializeObject(UnsheduleSelectedSite),
                                                                "Position.txt")
                         );
                    }
                    finally
                    {
                        // Runs on every exit, including the early returns, so the busy state is
                        // always cleared before the summary alerts.
                        IsBusy = false;
                        if (isSuccess != null && isSuccess == true)
                        {
                            Analytics.TrackEvent(Constants.ANALYTICS_MOBILETIMECLOCK_CLOCKIN_SUCCESS_KEY, new Dictionary<string, string> { { "Employee Email", UserDefaultsManager.CurrentUserEmail } });
                            // Subcontracted employees get a message naming their subcontract, but
                            // only when the company config allows showing subcontractors to staff.
                            // Everyone else gets the plain success message.
                            var msg = CachedData.Instance.CurrentEmployee.IsSubcontract && CachedData.Instance.CompanyConfig.ShowSubcontractorToStaff ? string.Format(Constants.ALERTVIEW_SUCCESS_CLOCKIN_SUBCONTRACTOR_MESSAGE, CachedData.Instance.CurrentEmployee.SubcontractName) : Constants.ALERTVIEW_SUCCESS_CLOCKIN_MESSAGE;
                            await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_SUCCESS_TITLE, msg, Constants.ALERTVIEW_OK);
                            // The page closes after the success alert only when IsPagePresent is
                            // set. Otherwise the view stays open.
                            if (IsPagePresent)
                            {
                                await ClosePage();
                            }
                        }

                        if (isSuccess != null && isSuccess == false)
                        {
                            Analytics.TrackEvent(Constants.ANALYTICS_MOBILETIMECLOCK_CLOCKIN_FAILED_KEY, new Dictionary<string, string> { { "Employee Email", UserDefaultsManager.CurrentUserEmail } });
                            // The failure alert is posted to the main thread rather than awaited,
                            // so the command can finish before the user dismisses it.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_FAILED_MESSAGE, Constants.ALERTVIEW_OK);
                            });
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Updates the questions.
        /// </summary>
        public void UpdateQuestions()
        {
            // Replaces Questions with a new list of the same items. The property then holds a
            // different reference, so views bound to it see a new value.
            Questions = new List<Question>(Questions);
        }

        /// <summary>
        /// Used to show and close model accord to modal and page
        /// </summary>
        /// <value>The close command.</value>
        public ICommand CloseCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // ClosePage sends the time-clock update message before popping, so listeners
                    // refresh even when the user only closes the page.
                    await ClosePage();
                });
            }
        }

        #endregion
        #region Public Functions

        /// <summary>
        /// Loads the customers that have at least one site, sorted by name. When custom IDs are
        /// enabled, it also rebuilds every blank custom ID answer from them. A failure is reported
        /// and leaves Customers and the answers as they were.
        /// </summary>
        public async System.Threading.Tasks.Task RequestTimeClockLocations()
        {
            try
            {
                IsBusy = true;
                MobileTimeClockUnscheduleRequestType = MobileTimeClockUnscheduleRequestType.GettingDetails;
                var customers = await _locationService.GetMobileTimeClockLocations();
                // Customers with no positions are dropped, so every entry in the picker has at
                // least one site to choose.
                Customers = customers
                    .Where(c => c.Positions.Count > 0)
                    .OrderBy(c => c.Name)
                    .ToList();
                if (CachedData.Instance.CompanyConfig.EnableCustomId)
                {
                    // Makes one answer per enabled configuration per position; for example, 2
                    // positions with 2 enabled configurations each give 4 answers. The label comes
                    // from the matching company custom ID, or null if no Id matches. The blank
                    // Answer is what the clock-in required-answer check rejects until the user
                    // fills it in.
                    CustomIDAnswers = Customers.SelectMany(c => c.Positions).SelectMany(p => p.PositionCustomIDConfigurations.Where(pcc => pcc.IsEnabled), (p, pcc) =>
                    new CustomIDAnswer
                    {
                        CompanyConfigMultiValuesId = pcc.CompanyConfigMultiValuesID,
                        Value = CachedData.Instance.CompanyConfig.CustomIds.Where(c => c.Id == pcc.CompanyConfigMultiValuesID).Select(c => c.Value).FirstOrDefault(),
                        PositionID = p.Id,
                        Answer = ""
                    }).ToList();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(
                ex,
                properties: new Dictionary<string, string>
                {
                    { Constants.ANALYTICS_METHOD_KEY, "MobileTimeClockUnschedule.RequestTimeClockLocations" }
                });
            }
            finally
            {
                // Cleared in finally so a failed load does not leave the page stuck on its loading
                // message.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Sends the unscheduled clock in entry.
        /// </summary>
        /// <param name="isSiteValidForCheckingPosition">Whether the GPS position is sent with the entry.</param>
        /// <param name="timeClockOffSiteType">Off site type of the entry.</param>
        public async System.Threading.Tasks.Task RequestUnscheduleClockIn(bool isSiteValidForCheckingPosition, TimeClockOffSiteType timeClockOffSiteType)
        {
            // Reuses the ClockIn loading text while the entry is sent. Exceptions are not caught
            // here; they reach ClockInCommand's catch blocks.
            MobileTimeClockUnscheduleRequestType = MobileTimeClockUnscheduleRequestType.ClockIn;
            var ts = new TimeSheetNote
            {
                Source = TimeSheetNoteSource.MobileUnscheduledTimeclockNote,
                Note = _timeSheetNote,
                CreatedBy = UserDefaultsManager.CurrentUserEmployeeId
            };

            // Carries the selected site and customer, the note, the site's custom ID answers and
            // the current Questions, so all of these must be set before this is called.
            AddClockEntryDto addClockEntryDto = new AddClockEntryDto
            {
                PositionId = UnsheduleSelectedSite.Id,
                LocationId = SelectedCustomer.LocationId,
                TimeSheetNote = ts,
                CustomIDAnswers = SelectedCustomIDAnswers,
                Entry = new TimeClockEntryDto
                {
                    EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                    EntryType = TimeClockEntryType.Work,
                    TimeIn = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second),
                    InEnteredById = UserDefaultsManager.CurrentUserEmployeeId
                },
                Questions = Questions
            };
            // Only sites with coordinates and a maximum distance send the device position. There
            // CurrentPosition holds the refetched reading, and its accuracy is truncated by the
            // int cast, so 12.9 becomes 12.
            if (isSiteValidForCheckingPosition)
            {
                addClockEntryDto.Entry.InLatitude = CurrentPosition.Latitude;
                addClockEntryDto.Entry.InLongitude = CurrentPosition.Longitude;
                addClockEntryDto.Entry.ErrorAccuracy = (int)CurrentPosition.Accuracy;
                addClockEntryDto.Entry.GPSTimeStamp = CurrentPosition.Timestamp.LocalDateTime;
            }
            // DateTime.Now is read again here, so DeviceTime can differ slightly from TimeIn. It
            // is truncated to whole seconds in the same way.
            var d = DateTime.Now;
            addClockEntryDto.Entry.DeviceTime = new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second);
            addClockEntryDto.Entry.DeviceId = DependencyService.Get<IDeviceController>().GetIdentifier();
            // IsOffSite is true exactly when the off-site type is not None. None is what a
            // clock-in inside the site's range passes in.
            addClockEntryDto.Entry.IsOffSite = timeClockOffSiteType != TimeClockOffSiteType.None;
            addClockEntryDto.Entry.OffSiteType = timeClockOffSiteType;
            addClockEntryDto.Entry.IsSignatureEnabled = UnsheduleSelectedSite.IsSignatureTimeClockEnabled;
            addClockEntryDto.Entry.IsPhotoCaptureEnabled = CachedData.Instance.CompanyConfig.MobilePhotoCaptureEnabled;

            // The site's threshold and coordinates are sent whether or not the position check ran.
            addClockEntryDto.Entry.SiteMaxDistanceThreshold = UnsheduleSelectedSite.MobileTimeClockMaxDistance;
            addClockEntryDto.Entry.SiteLatitude = UnsheduleSelectedSite.Latitude;
            addClockEntryDto.Entry.SiteLongitude = UnsheduleSelectedSite.Longitude;

            addClockEntryDto.Entry.PSDetails = Constants.TIMECLOCK_UNSCHEDULED_PSDETAILS;
            addClockEntryDto.Entry.IsPolicyDocumentEnabled = CachedData.Instance.CompanyConfig.EnablePolicyDocuments;
            addClockEntryDto.Entry.IsPolicyDocumentDisclaimerEnabled = CachedData.Instance.CompanyConfig.EnableDisclaimerOnMobileTimeClock;

            // Sends the entry together with the signature and photo captured during the clock-in.
            await _timeClockService.AddTimeClockEntry(addClockEntryDto, SignatureByteArray, PhotoByteArray);
        }

        /// <summary>
        /// Used to add mobile time clock log
        /// </summary>
        /// <returns>The add mobile time clock log.</returns>
        /// <param name="mobileTimeClockLogType">Log type</param>
        /// <param name="mobileTimeClockActionType">Action type</param>
        /// <param name="arguments">Extra log arguments</param>
        public async System.Threading.Tasks.Task RequestAddMobileTimeClockLog(MobileTimeClockLogType mobileTimeClockLogType, MobileTimeClockActionType mobileTimeClockActionType, Dictionary<string, string> arguments)
        {
            // Writes a server log for a refused clock-in. Errors, including a null CurrentPosition
            // or a missing selection, are reported and swallowed, so the caller still shows its
            // alert.
            try
            {
                // IsBusy is cleared in finally even when this runs inside a clock-in, so the busy
                // state ends before the clock-in's alert appears.
                IsBusy = true;
                // An unscheduled clock-in has no published shift, so null is passed for that id.
                // The user's coordinates come from CurrentPosition and the site's from the
                // selected site.
                await _timeClockService.AddMobileTimeClockLog(publishedShitId: null,
                                                  locationId: SelectedCustomer.LocationId,
                                                  positionId: UnsheduleSelectedSite.Id,
                                                  userCoordinates: new Coordinates
                                                  {
                                                      Latitude = CurrentPosition.Latitude,
                                                      Longitude = CurrentPosition.Longitude
                                                  },
                                                  siteCoordinates: new Coordinates
                                                  {
                                                      Latitude = UnsheduleSelectedSite.Latitude,
                                                      Longitude = UnsheduleSelectedSite.Longitude
                                                  },
                                                  mobileTimeClockActionType: mobileTimeClockActionType,
                                                  mobileTimeClockLogType: mobileTimeClockLogType,
                                                  arguments: arguments);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(
                   ex,
                   properties: new Dictionary<string, string>
                   {
                     { Constants.ANALYTICS_METHOD_KEY, "MobileTimeClockUnschedule.RequestUnscheduleClockIn" }
                   });
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion

        #region Private Functions

        private async System.Threading.Tasks.Task ClosePage()
        {
            // The update message goes out before the pop, so subscribers refresh the time-clock
            // display whether or not the pop completes.
            MessagingCenter.Send<object>(this, Constants.MessagingCenterKey.SliderTimeClockUpdate.ToString());
            
            await _navigationService.PopModalAsync();
        }

        /// <summary>
        /// Used to Show and hide Questions from company level
        /// </summary>
        void ShowCovidQuestionForm()
        {
            // Only the first question's category decides the form. For example, a list whose first
            // item is a COVID clock-in question is shown in full, whatever the later items are.
            if (CompanyQuestions.Count == 0)
            {
                IsQuestionViewShow = false;
                return;
            }

            if (CompanyQuestions[0].QuestionCategoryId != QuestionCategory.CovidClockInQuestion)
            {
                IsQuestionViewShow = false;
                return;
            }

            // The company questions become the answered set, which RequestUnscheduleClockIn later
            // sends with the entry.
            Questions = CompanyQuestions;
            IsQuestionViewShow = true;
        }

        /// <summary>
        /// Show form for custom question
        /// </summary>
        void ShowCustomQuestionForm()
        {
            // Runs on every site change. With no company questions the sheet stays hidden whatever
            // the site has.
            if (CompanyQuestions.Count == 0)
            {
                IsQuestionViewShow = false;
                return;
            }

            // In-app questions are shown only after a site is chosen; a site with its own
            // questions uses them, otherwise the company-level questions are shown. Questions of
            // another category are left to the COVID check, whatever the site.
            if (CompanyQuestions[0].QuestionCategoryId != QuestionCategory.CustomClockInQuestions)
            {
                ShowCovidQuestionForm();
                return;
            }


            // Custom questions wait for a site, so the sheet is hidden while none is selected.
            if (UnsheduleSelectedSite == null)
            {
                IsQuestionViewShow = false;
                return;
            }

            // A site whose custom question list is null hides the sheet. An empty list falls back
            // to the company questions below.
            if (UnsheduleSelectedSite.CustomQuestion == null)
            {
                IsQuestionViewShow = false;
                return;
            }

            if (UnsheduleSelectedSite.CustomQuestion.Count > 0)
            {
                Questions = UnsheduleSelectedSite.CustomQuestion;
            }
            else
            {
                //If this company is having some questions, it should show atleast company level questions
                Questions = CompanyQuestions;
            }

            IsQuestionViewShow = true;
        }

        /// <summary>
        /// Compares the distance between CurrentPosition and the site with the site's maximum
        /// distance. A null maximum makes the lifted comparison false.
        /// </summary>
        private bool IsDistanceWithinTheRange(PositionModel position)
        {
            try
            {
                var sitePosition = GeolocatorManager.ConstructPosition(position.Longitude, position.Latitude);
                var distance = _geolocatorManager.GetDistance(CurrentPosition, sitePosition);
                return distance <= position.MobileTimeClockMaxDistance;
            }
            catch (PositionNullException ex)
            {
                Crashes.TrackError(
                   ex,
                   properties: new Dictionary<string, string>
                   {
                        { Constants.ANALYTICS_METHOD_KEY, "MobileTimeClockUnschedule.IsDistanceWithinTheRange.Catch(PositionNullException)" }
                   });
                return false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(
                      ex,
                      properties: new Dictionary<string, string>
                      {
                        { Constants.ANALYTICS_METHOD_KEY, "MobileTimeClockUnschedule.IsDistanceWithinTheRange.Catch(Exception)" }
                      });
                return false;
            }
        }
        #endregion
    }
}
