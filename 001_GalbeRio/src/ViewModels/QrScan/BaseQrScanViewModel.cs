/*
 * Runs the shared part of a QR checkpoint scan, leaving subclasses to resolve the scanned text
 * into a ValidateQrContentResult and to send the log request. ValidateScannedText stores the
 * subclass result in _validateQrContentResult and then, by its action, shows the comment pop-up,
 * saves at once or raises FailedScanHandler. SaveCheckpointCommand later resumes from the pop-up
 * with that stored result. Saving first obtains an acceptable GPS fix, retrying while the fix
 * fails and counting retries in _gPSRefreshCounter. It then measures the distance to the
 * checkpoint when coordinates and a threshold exist. Success raises SuccessScanHandler, and each
 * handled failure raises FailedScanHandler so the page can scan again.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.QRCode;
using GalbeRio.Common.Models.TimeClock;
using GalbeRio.Helpers;

namespace GalbeRio.ViewModels.QrScan
{
    /// <summary>
    /// Shared QR scan flow: the subclass resolves the scanned text, the note is asked for when the
    /// subclass wants one, then the GPS fix is refreshed and the checkpoint log is saved.
    /// </summary>
    public abstract class BaseQrScanViewModel : BaseViewModel
    {
        #region Fields

        protected readonly IDialogService _dialogService;

        /// <summary>
        /// Counts failed GPS fixes; it is only ever incremented in this class, so it keeps growing
        /// across scans handled by one instance.
        /// </summary>
        int _gPSRefreshCounter;
        /// <summary>
        /// Holds the result between ValidateScannedText and a later SaveCheckpointCommand, which
        /// has no scanned text of its own.
        /// </summary>
        ValidateQrContentResult _validateQrContentResult;
        string _notes;
        bool _isCommentPopUpVisible;
        bool _isSuccessAnimating;

        #endregion

        #region Events

        /// <summary>
        /// Raised after the checkpoint log is saved.
        /// </summary>
        public EventHandler SuccessScanHandler;

        /// <summary>
        /// Raised when the scan cannot be used, so the page scans again.
        /// </summary>
        public EventHandler FailedScanHandler;

        #endregion

        #region Properties

        public string Notes
        {
            get => _notes;
            set
            {
                _notes = value;
                OnPropertyChanged(nameof(Notes));
            }
        }

        public bool IsCommentPopUpVisible
        {
            get => _isCommentPopUpVisible;
            set
            {
                _isCommentPopUpVisible = value;
                OnPropertyChanged(nameof(IsCommentPopUpVisible));
            }
        }

        public bool IsSuccessAnimating
        {
            get => _isSuccessAnimating;
            set
            {
                _isSuccessAnimating = value;
                OnPropertyChanged(nameof(IsSuccessAnimating));
            }
        }

        /// <summary>
        /// The range result sent when the checkpoint has no position or threshold to measure
        /// against.
        /// </summary>
        protected virtual bool? UnmeasuredIsWithinRange => true;

        #endregion

        #region Constructor

        protected BaseQrScanViewModel(IDialogService dialogService)
        {
            _dialogService = dialogService;
        }

        #endregion

        #region ICommand Implementations

        /// <summary>
        /// Saves the checkpoint with the note typed in the comment pop-up.
        /// </summary>
        public ICommand SaveCheckpointCommand => new Command(async () =>
        {
            // Hides the pop-up before saving; the save uses the result stored by the last
            // ValidateScannedText call.
            IsCommentPopUpVisible = false;
            await SaveCheckpoint();
        });

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Turns raw scanned text into the action to take plus the checkpoint's reference ids,
        /// coordinates and distance threshold.
        /// </summary>
        protected abstract Task<ValidateQrContentResult> ValidateQrContent(string text);

        /// <summary>
        /// Sends the checkpoint log; it receives the range result and the distance arguments worked
        /// out in SaveCheckpoint.
        /// </summary>
        protected abstract Task RequestAddMobileQrCodeLog(int referenceId1, int referenceId2, bool? isWithinRange, Coordinates siteCoordinate, CheckpointArguments qrCheckpointArguments);

        #endregion

        #region Public Methods

        /// <summary>
        /// Resolves the scanned text and goes on as the result says.
        /// </summary>
        public async Task ValidateScannedText(string text)
        {
            IsBusy = true;
            _validateQrContentResult = await ValidateQrContent(text);
            // Busy is cleared before branching, because SaveCheckpoint sets it again only after
            // its GPS dialogs are done.
            IsBusy = false;

            // Any action other than the two below counts as an unusable scan.
            switch (_validateQrContentResult.ScanQrAction)
            {
                case ScanQrAction.ShowCommentPopup:
                    IsCommentPopUpVisible = true;
                    break;
                case ScanQrAction.ProceedRequest:
                    await SaveCheckpoint();
                    break;
                default:
                    FailedScanHandler?.Invoke(null, null);
                    break;
            }
        }

        #endregion

        #region Private Methods

        async Task SaveCheckpoint()
        {
            try
            {
                var gpsRefetch = await GetGPSLocation();
                // Failed never reaches here, because GetGPSLocation retries it; only a missing
                // record or the user's refusal stops the save.
                if (gpsRefetch.GPSStatus == GPSStatusEnum.NoGPSRecord || gpsRefetch.GPSStatus == GPSStatusEnum.UserChooseNotToProceed)
                {
                    FailedScanHandler?.Invoke(null, null);
                    return;
                }

                // Set only after the GPS dialogs, so the busy indicator does not cover them.
                IsBusy = true;

                var result = _validateQrContentResult;
                // Starts at the subclass default and is replaced below only when the distance can
                // be measured.
                bool? isWithinRange = UnmeasuredIsWithinRange;
                var checkpointArguments = new CheckpointArguments();

                // The distance is measured only when the checkpoint has a position and a
                // threshold; it goes to the log together with the refresh count.
                if (result.Latitude != null && result.Longitude != null && result.MaxDistanceThreshold != null)
                {
                    var checkpointPosition = GeolocatorManager.ConstructPosition(result.Longitude.Value, result.Latitude.Value);
                    var distance = new GeolocatorManager().GetDistance(checkpointPosition, CachedData.Instance.MobilePositionGPS);
                    // Example: a distance of 80 against a threshold of 100 gives true, and a
                    // distance of 120 gives false.
                    isWithinRange = distance <= result.MaxDistanceThreshold;
                    // The refresh count, the distance and the threshold are sent only when a
                    // distance was measured; otherwise the arguments keep their defaults.
                    checkpointArguments.GPSRefreshCount = _gPSRefreshCounter;
                    checkpointArguments.DistanceFromSiteLocation = distance;
                    checkpointArguments.SiteLocationMaxDistanceThreshold = result.MaxDistanceThreshold.Value;
                }

                await RequestAddMobileQrCodeLog(result.ReferenceId1, result.ReferenceId2, isWithinRange, result.SiteCoordinate, checkpointArguments);

                SuccessScanHandler?.Invoke(null, null);
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
                FailedScanHandler?.Invoke(null, null);
            }
            catch (ApiValidationException ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(ex.GetFirstErrorMessage(), false);
                FailedScanHandler?.Invoke(null, null);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // Unexpected errors show the QR-specific failure message instead of the generic
                // one.
                await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_QRCODE_RESULT_FAILED, false);
                FailedScanHandler?.Invoke(null, null);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Asks again, up to the retry limit, while the fix is too weak; each retry raises the
        /// refresh count.
        /// </summary>
        async Task<GPSRefetch> GetGPSLocation()
        {
            // The current retry count is passed in, so the status check knows how many fixes have
            // already failed.
            var gpsStatus = await GPSRefetchUtility.GetGPSStatus(_gPSRefreshCounter);

            if (gpsStatus.GPSStatus == GPSStatusEnum.NoGPSRecord)
            {
                await _dialogService.ShowFailedDisplayAlertView(Constants.MISSING_DEVICE_COORDINATES, false);
                return gpsStatus;
            }

            if (gpsStatus.GPSStatus == GPSStatusEnum.Failed)
            {
                // The count is raised before the alert, so the first failure shows 1 in the retry
                // message.
                _gPSRefreshCounter++;
                await _dialogService.ShowDisplayAlertView(Constants.GPS_HIGH_ERROR_ACCURACY_TITLE, string.Format(Constants.GPS_HIGH_ERROR_ACCURACY, _gPSRefreshCounter), Constants.ALERTVIEW_RETRY, false);
                // Retries by recursion with the raised count; this repeats until GetGPSStatus
                // returns something other than Failed.
                return await GetGPSLocation();
            }

            // The fix is usable but weak or stale, so the user decides whether to save with it.
            if (gpsStatus.GPSStatus == GPSStatusEnum.SuccessWithHighAccuracyError || gpsStatus.GPSStatus == GPSStatusEnum.SuccessWithTimeStampExpired)
            {
                var shouldProceed = await _dialogService.ShowDisplayAlertView(Constants.GPS_HIGH_ERROR_ACCURACY_TITLE, Constants.GPS_UNABLE_TO_FETCH_LOW_ERROR_ACCURACY, Constants.ALERTVIEW_YES, Constants.ALERTVIEW_NO, false);
                if (!shouldProceed)
                {
                    // A refusal becomes UserChooseNotToProceed, which SaveCheckpoint treats as a
                    // failed scan.
                    return new GPSRefetch(GPSStatusEnum.UserChooseNotToProceed);
                }
            }

            // A good fix, or a weak one the user accepted, is returned unchanged.
            return gpsStatus;
        }

        #endregion
    }
}
