/*
 * Base view model for mobile time clock screens: it holds the bindable state a clock-out collects
 * (notes, customer name, answers, questions, signatures, photo and GPS position) and turns that
 * state into closing updates for open time clock entries. Both clock-out methods clone every entry
 * of the shift's timesheet that has no TimeOut. They stamp each clone with times, position, site
 * and company settings, send the clones with notes and images to the time clock service, and
 * return the id of the first Work entry it reports back. CurrentPosition is read by the clock-out
 * methods and by RequestAddMobileTimeClockLog, so it has to be set before those calls or the
 * coordinates go out empty. RequestType drives the busy text from LoadingMessage, and ClosePage
 * broadcasts a time clock update before popping the modal page.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

using Xamarin.Forms;
using Newtonsoft.Json;

using GalbeRio.ViewModels;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using GalbeRio.Common.Interfaces;
using GalbeRio.UtilityClass;
using GalbeRio.CustomNavigationService;
using GalbeRio.Common.Models.PolicyDocument;
using Plugin.Geolocator;
using System.Collections.Generic;
using Plugin.Geolocator.Abstractions;
using Position = Plugin.Geolocator.Abstractions.Position;
using System.Threading.Tasks;
using System;
using Newtonsoft.Json;
using Xamarin.Forms;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;
using GalbeRio.CustomNavigationService;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.Models;
using GalbeRio.UtilityClass;
using GalbeRio.Common;
using System.Linq;
using GalbeRio.Common.Interfaces;
using Microsoft.AppCenter.Crashes;
using GalbeRio.Common.Models.TimeClock;
using Xamarin.Essentials;

namespace GalbeRio.Views.Common.MobileTimeClockv2.ViewModel
{
    /// <summary>
    /// Subclasses supply the concrete shift, command and button state through the virtual members
    /// and reuse the clock-out, photo, log and GPS helpers below.
    /// </summary>
    public class BaseMobileTimeClockViewModel : BaseViewModel
    {        
        /// <summary>
        /// Passed as the timesheet note on every clock-out request, scheduled or unscheduled.
        /// </summary>
        private string _timeSheetNoteString = string.Empty;
        public string TimeSheetNoteString
        {
            get => _timeSheetNoteString;
            set
            {
                _timeSheetNoteString = value;
                OnPropertyChanged(nameof(TimeSheetNoteString));
            }
        }

        bool _isPagePresent = false;
        public bool IsPagePresent
        {
            get => _isPagePresent;
            set
            {
                _isPagePresent = value;
                OnPropertyChanged(nameof(IsPagePresent));
            }
        }

        /// <summary>
        /// Copied onto each closing entry as CustomerManagerName and into the customer note when
        /// one is sent.
        /// </summary>
        private string _customerName = string.Empty;
        public string CustomerName
        {
            get => _customerName;
            set
            {
                _customerName = value;
                OnPropertyChanged(nameof(CustomerName));
            }
        }

        /// <summary>
        /// Both clock-out methods read its Length to decide whether to send a customer note, so it
        /// must hold a string (empty by default) and never null.
        /// </summary>
        private string _customerTimeSheetNote = string.Empty;
        public string CustomerTimeShetNote
        {
            get => _customerTimeSheetNote;
            set
            {
                _customerTimeSheetNote = value;
                OnPropertyChanged(nameof(CustomerTimeShetNote));
            }
        }

        /// <summary>
        /// The setter also raises LoadingMessage, because that getter is computed from RequestType;
        /// without it the busy text would not follow a change of stage.
        /// </summary>
        MobileTimeClockRequestType _requestType;
        public MobileTimeClockRequestType RequestType
        {
            get => _requestType;
            set
            {
                _requestType = value;
                OnPropertyChanged(nameof(RequestType));
                OnPropertyChanged(nameof(LoadingMessage));
            }
        }

        /// <summary>
        /// Maps the current request stage to its loading text; None and any value not listed fall
        /// through to the generic message.
        /// </summary>
        public override string LoadingMessage
        {
            get
            {
                switch (RequestType)
                {
                    case MobileTimeClockRequestType.ClockIn:
                        return Constants.LOADING_TIMECLOCK_CLOCKINGIN_MESSAGE;
                    case MobileTimeClockRequestType.StartBreak:
                        return Constants.LOADING_TIMECLOCK_START_BREAK_MESSAGE;
                    case MobileTimeClockRequestType.EndBreak:
                        return Constants.LOADING_TIMECLOCK_END_BREAK_MESSAGE;
                    case MobileTimeClockRequestType.ClockOut:
                        return Constants.LOADING_TIMECLOCK_CLOCKINGOUT_MESSAGE;
                    case MobileTimeClockRequestType.GettingUserLocationPermission:
                        return Constants.LOADING_TIMECLOCK_GET_USER_LOCATION_PERMISSION_MESSAGE;
                    case MobileTimeClockRequestType.GettingUserLocation:
                        return Constants.LOADING_TIMECLOCK_GET_USER_LOCATION_MESSAGE;
                    case MobileTimeClockRequestType.ValidatingData:
                        return Constants.LOADING_TIMECLOCK_VALIDATE_DATA_MESSAGE;
                    case MobileTimeClockRequestType.GettingSiteInformation:
                        return Constants.LOADING_TIMECLOCK_GET_SITE_INFORMATION_MESSAGE;
                    case MobileTimeClockRequestType.None:
                    default:
                        return Constants.LOADING_GENERIC_MESSAGE;
                }
            }
        }

        /// <summary>
        /// Counts low-accuracy GPS retries for GetGPSLocation. This class only ever increments it,
        /// so retries from several GetGPSLocation calls on one instance add up toward the limit.
        /// </summary>
        internal int GPSRefreshCounter = 0;

        /// <summary>
        /// A null position means no fix: the clock-out entries then carry null coordinates,
        /// accuracy and GPS timestamp, and the mobile log sends 0 for both coordinates.
        /// </summary>
        internal Position CurrentPosition = null;

        internal GalbeRio.Common.DependencyService.IDialogService _dialogService;

        /// <summary>
        /// Copied onto every closing entry as IsManagerApprovedClockOut; it is separate from the
        /// isManagerClockOut argument, which only sets the manager comment.
        /// </summary>
        public bool IsManagerClockOutApproval;

        /// <summary>
        /// Cache for CapturePhoto: once it holds bytes, later CapturePhoto calls return true
        /// without opening the camera again.
        /// </summary>
        public byte[] PhotoByteArray;

        /// <summary>
        /// Services are resolved per instance when the fields are initialised, before the
        /// constructor body runs.
        /// </summary>
        internal ILocationsService _locationService = DependencyService.Get<ILocationsService>();
        internal ITimeClockService _timeClockService = DependencyService.Get<ITimeClockService>();
        internal IWageAdvancementService _wageAdvancementService = DependencyService.Get<IWageAdvancementService>();
        internal ICompanyService _companyService = DependencyService.Get<ICompanyService>();
        internal IPolicyDocumentService _policyDocumentService = DependencyService.Get<IPolicyDocumentService>();

        NavigationService _navigationService = new NavigationService();
        internal GeolocatorManager _geolocatorManager = new GeolocatorManager();

        List<CustomIDAnswer> customIDAnswers = new List<CustomIDAnswer>();
        public List<CustomIDAnswer> CustomIDAnswers
        {
            get => customIDAnswers;
            set
            {
                customIDAnswers = value;
                OnPropertyChanged(nameof(CustomIDAnswers));
            }
        }

        /// <summary>
        /// The setter also raises QuestionSheetBounds, since the sheet height depends on the
        /// question count.
        /// </summary>
        List<GalbeRio.Common.Models.Question.Question> _questions = new List<GalbeRio.Common.Models.Question.Question>();
        public List<GalbeRio.Common.Models.Question.Question> Questions
        {
            get => _questions;
            set
            {
                _questions = value;
                OnPropertyChanged(nameof(Questions));
                OnPropertyChanged(nameof(QuestionSheetBounds));
            }
        }

        /// <summary>
        /// Bounds are fractions: full width, anchored at y = 1, and a height that grows with the
        /// number of questions up to a cap.
        /// </summary>
        public Rectangle QuestionSheetBounds
        {
            get
            {
                double defaultHeight = 0.15;
                double additionalQuestionHeight = 0.1;
                double maxBoundHeight = 0.65; // Max height of 65%

                // Example: 0 questions give 0.15, 3 give 0.45 and 5 give 0.65; 6 would give 0.75,
                // which the next line caps to 0.65.
                var height = defaultHeight + additionalQuestionHeight * Questions.Count;
                height = height > maxBoundHeight ? maxBoundHeight : height;

                return new Rectangle(0, 1, 1, height); // x = 0, y = 1 (Not View.Height), Width = 100%, Height
            }
        }

        public EventHandler<bool> PolicyDocumentDisclaimer { get; set; }

        public virtual bool IsSubmitToManagerForApprovalButtonShown { get; set; }
        public virtual ICommand ClockOutCommand { get; set; }

        public virtual EmployeeScheduleShift EmployeeScheduleShift { get; set; }

        public Func<Task<byte[]>> SignatureFromStream { get; set; }
        public byte[] SignatureByteArray { get; set; }

        public Func<Task<byte[]>> CustomerSignatureFromStream { get; set; }
        public byte[] CustomerSignatureByteArray { get; set; }

        /// <summary>
        /// The dialog service is resolved here, so it is available to CapturePhoto, GetPhotoCapture
        /// and GetGPSLocation.
        /// </summary>
        public BaseMobileTimeClockViewModel() : base()
        {
            _dialogService = DependencyService.Get<GalbeRio.Common.DependencyService.IDialogService>();
        }

        /// <summary>
		/// Function to clock out the schedule shift
		/// </summary>
		/// <returns><c>The time clock entry id</c>.</returns>
		/// <param name="signatureByteArray">Signature byte array</param>
		/// <param name="customerSignatureByteArray">Customer signature byte array</param>
		/// <param name="photoByteArray">Photo byte array</param>
        internal async new Task<int> RequestScheduledClockOut(bool usedPublishedShiftStartTime, bool isSiteValidForCheckingPosition, bool isClockOutOffSite, PositionModel scheduleShiftPosition, TimeClockOffSiteType timeClockOffSiteType, bool isManagerClockOut, byte[] signatureByteArray = null, byte[] customerSignatureByteArray = null,  byte[] photoByteArray = null)
        {
            // Only entries without a TimeOut are still open and get closed; the edits below go to
            // the objects returned by Clone. If no entry is open, the list is empty and the
            // service is still called with no entries.
            var activeClockEntries = EmployeeScheduleShift.EmployeeSchedule.TimeSheetEntry.TimeClockEntries
                                .Where(tce => !tce.TimeOut.HasValue)
                                .Select(tce => (TimeClockEntryDto)tce.Clone())
                                .ToList<TimeClockEntryDto>();

            // With usedPublishedShiftStartTime set, TimeOut is the schedule's EndTime rather than
            // now. For example, a shift ending 17:00 and closed at 17:12 gets TimeOut 17:00 and
            // DeviceTimeOut 17:12.
            DateTime time = usedPublishedShiftStartTime ? EmployeeScheduleShift.EmployeeSchedule.EndTime : DateTime.Now;
            foreach (TimeClockEntryDto tce in activeClockEntries)
            {
                // Rebuilding the DateTime from its parts drops the fraction of a second
                // (17:12:45.678 becomes 17:12:45), and the result has Kind Unspecified.
                tce.TimeOut = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);
                tce.OutEnteredById = UserDefaultsManager.CurrentUserEmployeeId;
                tce.isClockOutOffSite = isClockOutOffSite;
                // DeviceTimeOut and DeviceTime always record the device clock, whichever time was
                // chosen for TimeOut.
                tce.DeviceTimeOut = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                if (isManagerClockOut)
                {
                    tce.OutComment = Constants.TIMECLOCK_MANAGER_CLOCK_OUT_COMMENT;
                }

                // The null-conditional reads leave these values null when there is no position.
                // The accuracy cast truncates, so 12.9 becomes 12.
                tce.OutLatitude = CurrentPosition?.Latitude;
                tce.OutLongitude = CurrentPosition?.Longitude;
                tce.ErrorAccuracy = (int?)CurrentPosition?.Accuracy;
                tce.GPSTimeStamp = CurrentPosition?.Timestamp.LocalDateTime;
                tce.DeviceTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                tce.DeviceId = DependencyService.Get<IDeviceController>().GetIdentifier();
                // Any off-site type other than None marks the entry as off site.
                tce.IsOffSite = timeClockOffSiteType != TimeClockOffSiteType.None;
                tce.OffSiteType = timeClockOffSiteType;

                tce.IsManagerApprovedClockOut = IsManagerClockOutApproval;
                tce.CustomerManagerName = CustomerName;

                // scheduleShiftPosition supplies the signature flag, distance threshold and site
                // coordinates, so it must not be null.
                tce.IsSignatureEnabled = scheduleShiftPosition.IsSignatureTimeClockEnabled;
                tce.IsPhotoCaptureEnabled = CachedData.Instance.CompanyConfig.MobilePhotoCaptureEnabled;

                tce.SiteMaxDistanceThreshold = scheduleShiftPosition.MobileTimeClockMaxDistance;
                tce.SiteLatitude = scheduleShiftPosition.Latitude;
                tce.SiteLongitude = scheduleShiftPosition.Longitude;

                // Records the scheduled range as start, a hyphen, then end, each in the default
                // day-month-year-time format.
                tce.PSDetails = String.Concat(EmployeeScheduleShift.EmployeeSchedule.StartTime.ToString(Constants.DEFAULT_DAY_MONTH_YEAR_TIME_FORMAT), "-", EmployeeScheduleShift.EmployeeSchedule.EndTime.ToString(Constants.DEFAULT_DAY_MONTH_YEAR_TIME_FORMAT));

                // Policy Document
                tce.IsPolicyDocumentEnabled = CachedData.Instance.CompanyConfig.EnablePolicyDocuments;
                tce.IsPolicyDocumentDisclaimerEnabled = CachedData.Instance.CompanyConfig.EnableDisclaimerOnMobileTimeClock;
            }

            TimesheetEntry updatedLog = null;
            CustomerTimeClockNoteDTO customerTimeClockNoteDTO = null;

            // A customer note is sent only when its text is non-empty; otherwise null goes to the
            // service.
            if (CustomerTimeShetNote.Length > 0)
            {
                customerTimeClockNoteDTO = new CustomerTimeClockNoteDTO
                {
                    CustomerName = CustomerName,
                    Note = CustomerTimeShetNote,
                    Source = TimeSheetNoteSource.MobileTimeClockClockOut
                };
            }

            // No try block surrounds this call, so service failures propagate to the caller and
            // nothing has been written back locally.
            updatedLog = await _timeClockService.UpdateTimeClockEntry(
                activeClockEntries,
                TimeSheetNoteString,
                customerTimeClockNoteDTO,
                TimeSheetNoteSource.MobileTimeClockClockOut, 
                signatureByteArray, 
                customerSignatureByteArray, 
                photoByteArray);

            // The id of the first Work entry in the returned log becomes the result. It
            // is 0 when there is no such entry. A null log from the service would throw here.
            int timeClockEntryId = updatedLog.TimeClockEntries.Where(tce => tce.EntryType == TimeClockEntryType.Work).Select(tce => tce.Id).FirstOrDefault();

            return timeClockEntryId;
        }

        /// <summary>
        /// Unscheduled variant: it reads the shift's own TimeSheetEntry instead of the schedule's,
        /// always uses the current time, and stamps a fixed PSDetails in place of a schedule range.
        /// </summary>
        public async Task<int> RequestUnscheduleShiftClockOut(bool isSiteValidForCheckingPosition, bool isClockOutOffSite, TimeClockOffSiteType timeClockOffSiteType, PositionModel scheduleShiftPosition, bool isManagerClockOut, byte[] signatureByteArray = null, byte[] customerSignatureByteArray = null, byte[] photoByteArray = null)
        {
            var activeClockEntries = EmployeeScheduleShift.TimeSheetEntry.TimeClockEntries
                                .Where(tce => !tce.TimeOut.HasValue)
                                .Select(tce => (TimeClockEntryDto)tce.Clone())
                                .ToList<TimeClockEntryDto>();

            // With no published schedule, there is no option to clock out at a planned end time.
            DateTime time = DateTime.Now;
            foreach (TimeClockEntryDto tce in activeClockEntries)
            {
                tce.TimeOut = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);
                tce.OutEnteredById = UserDefaultsManager.CurrentUserEmployeeId;
                tce.isClockOutOffSite = isClockOutOffSite;
                tce.DeviceTimeOut = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                if (isManagerClockOut)
                {
                    tce.OutComment = Constants.TIMECLOCK_MANAGER_CLOCK_OUT_COMMENT;
                }

                tce.OutLatitude = CurrentPosition?.Latitude;
                tce.OutLongitude = CurrentPosition?.Longitude;
                tce.ErrorAccuracy = (int?)CurrentPosition?.Accuracy;
                tce.GPSTimeStamp = CurrentPosition?.Timestamp.LocalDateTime;
                tce.DeviceTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                tce.DeviceId = DependencyService.Get<IDeviceController>().GetIdentifier();
                tce.IsOffSite = timeClockOffSiteType != TimeClockOffSiteType.None;
                tce.OffSiteType = timeClockOffSiteType;

                tce.IsManagerApprovedClockOut = IsManagerClockOutApproval;
                tce.CustomerManagerName = CustomerName;

                tce.IsSignatureEnabled = scheduleShiftPosition.IsSignatureTimeClockEnabled;
                tce.IsPhotoCaptureEnabled = CachedData.Instance.CompanyConfig.MobilePhotoCaptureEnabled;

                tce.SiteMaxDistanceThreshold = scheduleShiftPosition.MobileTimeClockMaxDistance;
                tce.SiteLatitude = scheduleShiftPosition.Latitude;
                tce.SiteLongitude = scheduleShiftPosition.Longitude;

                // No schedule times exist for an unscheduled shift, so a constant stands in the
                // place of the start–end range.
                tce.PSDetails = Constants.TIMECLOCK_UNSCHEDULED_PSDETAILS;

                // Policy Document
                tce.IsPolicyDocumentEnabled = CachedData.Instance.CompanyConfig.EnablePolicyDocuments;
                tce.IsPolicyDocumentDisclaimerEnabled = CachedData.Instance.CompanyConfig.EnableDisclaimerOnMobileTimeClock;
            }

            TimesheetEntry updatedLog = null;
            CustomerTimeClockNoteDTO customerTimeClockNoteDTO = null;

            // Same rule as the scheduled path: an empty customer note sends null.
            if (CustomerTimeShetNote.Length > 0)
            {
                customerTimeClockNoteDTO = new CustomerTimeClockNoteDTO
                {
                    CustomerName = CustomerName,
                    Note = CustomerTimeShetNote,
                    Source = TimeSheetNoteSource.MobileTimeClockClockOut
                };
            }

            // Failures propagate to the caller, just as in the scheduled path.
            updatedLog = await _timeClockService.UpdateTimeClockEntry(activeClockEntries,
                                                                  TimeSheetNoteString,
                                                                  customerTimeClockNoteDTO,
                                                                  TimeSheetNoteSource.MobileTimeClockClockOut, 
                                                                  signatureByteArray, 
                                                                  customerSignatureByteArray, 
                                                                  photoByteArray);

            // Returns 0 when the updated log has no Work entry.
            int timeClockEntryId = updatedLog.TimeClockEntries.Where(tce => tce.EntryType == TimeClockEntryType.Work).Select(tce => tce.Id).FirstOrDefault();
            return timeClockEntryId;
        }


        /// <summary>
        /// Returns false only after the camera yields no photo and the required-photo alert has
        /// been shown. PhotoByteArray then stays null, so the next call opens the camera again.
        /// </summary>
        public async Task<bool> CapturePhoto()
        {
            if (PhotoByteArray != null)
            {
                return true;
            }

            PhotoByteArray = await GetPhotoCapture();
            if (PhotoByteArray == null)
            {
                await _dialogService.ShowDisplayAlertView(
                    Constants.ALERTVIEW_FAILED_TITLE,
                    Constants.ALERTVIEW_TIMECLOCK_PHOTO_REQUIRED_MESSAGE, Constants.ALERTVIEW_OK,
                    false);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Any exception during capture or reading becomes null, so CapturePhoto treats a failure
        /// the same way as a cancelled capture.
        /// </summary>
        async Task<byte[]> GetPhotoCapture()
        {
            try
            {
                // Small photos with rotation applied, taken with the rear camera by default.
                var storeCameraMediaOptions = new GalbeRio.Common.Models.MediaPicker.StoreCameraMediaOptions
                {
                    Directory = "Guardhouse",
                    PhotoSize = GalbeRio.Common.Models.MediaPicker.PhotoSize.Small,
                    RotateImage = true,
                    DefaultCamera = GalbeRio.Common.Models.MediaPicker.CameraDevice.Rear // Set the rear camera as the default picker for the employee's clock out/in.
                };

                var mediaFile = await UtilityClass.CustomImagePicker.ImagePickerUtility.TakePhotoAsync(_dialogService, storeCameraMediaOptions);
                // A null media file ends the capture with no bytes.
                if (mediaFile == null) return null;
                var bytes = await ImageConverter.ReadFully(mediaFile.Stream);

                return bytes;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends the device position and the site's coordinates with the action and log type.
        /// site.Id is read inside the try, so a null site is caught and tracked like any other
        /// failure.
        /// </summary>
        public async Task RequestAddMobileTimeClockLog(MobileTimeClockLogType mobileTimeClockLogType, MobileTimeClockActionType mobileTimeClockActionType, int customerId, PositionModel site, Dictionary<string, string> arguments)
        {
            try
            {
                IsBusy = true;
                await _timeClockService.AddMobileTimeClockLog(null, customerId, site.Id, new Coordinates { Latitude = CurrentPosition?.Latitude ?? 0, Longitude = CurrentPosition?.Longitude ?? 0 }, new Coordinates { Latitude = site.Latitude, Longitude = site.Longitude }, mobileTimeClockActionType, mobileTimeClockLogType, arguments);
            }
            catch (Exception ex)
            {
                // Tags the error report with this method's name so that tracked failures can be
                // traced back here; the exception is not rethrown, so callers cannot tell that the
                // log failed.
                Dictionary<string, string> properties = new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, nameof(BaseMobileTimeClockViewModel) + "." + nameof(RequestAddMobileTimeClockLog ) } };
                Crashes.TrackError(ex, properties);
            }
            finally
            {
                // Runs on success and on failure, so the busy state never stays on after this
                // call.
                IsBusy = false;
            }
        }

        /// <summary>
        /// The update message is sent before the modal is popped, so subscribers can refresh while
        /// this page is being removed.
        /// </summary>
        internal async Task ClosePage()
        {
            MessagingCenter.Send<Object>(this, Constants.MessagingCenterKey.SliderTimeClockUpdate.ToString());
            await _navigationService.PopModalAsync();
        }

        /// <summary>
        /// Failed readings re-ask through recursion, and each one raises GPSRefreshCounter before
        /// retrying. The counter is passed to GetGPSStatus, which decides when to return NoGPSRecord
        /// instead of Failed. The "of 3" in the alert text assumes that limit.
        /// </summary>
        internal async Task<GPSRefetch> GetGPSLocation()
        {
            // The current retry count goes to GetGPSStatus, which decides from it whether the
            // reading counts as Failed or NoGPSRecord.
            var gpsStatus = await GPSRefetchUtility.GetGPSStatus(GPSRefreshCounter);

            // After NoGPSRecord, the status is returned unchanged, so callers must check for it and
            // stop the clock action.
            if (gpsStatus.GPSStatus == GPSStatusEnum.NoGPSRecord)
            {
                await _dialogService.ShowFailedDisplayAlertView("Unable to find accurate location. Please try again.", false);
                return gpsStatus;
            }
            else if (gpsStatus.GPSStatus == GPSStatusEnum.Failed)
            {
                // The counter rises before the alert, so the first retry shows "1 of 3"; then this
                // method calls itself to read again.
                GPSRefreshCounter++;
                await _dialogService.ShowDisplayAlertView("GPS Accuracy Low", $"({GPSRefreshCounter} of 3) Your location reading is too inaccurate to record a timeclock.", Constants.ALERTVIEW_RETRY, false);
                return await GetGPSLocation();
            }
            else if (gpsStatus.GPSStatus == GPSStatusEnum.SuccessWithHighAccuracyError) // Means GPS could not get accurate reading, have to proceed for now.
            {
                // The user chooses between saving with the low-accuracy reading and stopping.
                // Choosing No returns UserChooseNotToProceed with a null position, which callers
                // must treat as a stop.
                var shouldProceed = await _dialogService.ShowDisplayAlertView("GPS Accuracy Low", "Your location reading is too inaccurate. Do you want to proceed on saving using this location? Choosing 'No' will result to unsaved Timeclock. ", Constants.ALERTVIEW_YES, Constants.ALERTVIEW_NO, false);
                if (!shouldProceed)
                {

                    return new GPSRefetch(GPSStatusEnum.UserChooseNotToProceed, null);
                }

                // An accepted low-accuracy reading also raises the counter, so a later call on the
                // same instance starts nearer the limit.
                GPSRefreshCounter++;
            }

            // Any other status, including an accepted low-accuracy reading, is returned exactly as
            // GetGPSStatus produced it.
            return gpsStatus;
        }
    }
}
