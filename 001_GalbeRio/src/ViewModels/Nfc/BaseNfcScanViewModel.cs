using System;
using System.Linq;
using System.Threading.Tasks;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.NFC;
using GalbeRio.Common.Models.QRCode;
using GalbeRio.Helpers;
using GalbeRio.UtilityClass.NFC;

namespace GalbeRio.ViewModels.Nfc
{
    /// <summary>
    /// Shared NFC scan flow: listens for a tag, hands its record to ValidateRecord, refreshes the
    /// GPS fix and then saves the checkpoint through the subclass.
    /// </summary>
    public abstract class BaseNfcScanViewModel : BaseViewModel
    {
        #region Fields

        protected readonly IDialogService DialogService;

        /// <summary>
        /// How many times the GPS fix was refreshed before the checkpoint was saved.
        /// </summary>
        protected int _gPSRefreshCounter;

        NfcScanRequestType _requestType;
        string _scannedDetail;
        string _notes;
        bool _isSuccessAnimating;

        #endregion

        #region Events

        public EventHandler PopNFCPageHandler;
        public EventHandler FailedNFCTagEventHandler;
        public EventHandler OnIOSReadingSessionCancelledHandler;

        #endregion

        #region Properties

        /// <summary>
        /// The record read from the tag, as it was stored on it; sent with the checkpoint.
        /// </summary>
        public string EncryptedRecord { get; set; }

        /// <summary>
        /// The NFC detail of the validated tag, when the validation returns one.
        /// </summary>
        public NFCDetail ValidatedNfcDetail { get; set; }

        public NfcScanRequestType RequestType
        {
            get => _requestType;
            set
            {
                _requestType = value;
                OnPropertyChanged(nameof(RequestType));
            }
        }

        public string ScannedDetail
        {
            get => _scannedDetail;
            set
            {
                _scannedDetail = value;
                OnPropertyChanged(nameof(ScannedDetail));
            }
        }

        public string Notes
        {
            get => _notes;
            set
            {
                _notes = value;
                OnPropertyChanged(nameof(Notes));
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

        #endregion

        #region Constructor

        protected BaseNfcScanViewModel(IDialogService dialogService)
        {
            DialogService = dialogService;
        }

        #endregion

        #region Abstract Methods

        public abstract Task SaveNfcCheckpoint();

        public abstract Task ValidateRecord(string recordInfoMessage, TagInfo tagInfo);

        public abstract Task RequestAddMobileNFCLog(string notes, bool? isWithinRange, CheckpointArguments checkpointArguments);

        #endregion

        #region Public Methods

        /// <summary>
        /// Stops listening and detaches this view model from the NFC events.
        /// </summary>
        public void StopNFCScanAndUnSubscribeCallbacks()
        {
            var nfcUtility = NFCUtility.GetInstance();
            nfcUtility.OnMessageReceived -= OnMessageReceived;
            nfcUtility.OnIOSReadingSessionCancelled -= OnIOSReadingSessionCancelled;
            nfcUtility.StopListening();
        }

        #endregion

        #region Protected Methods

        protected void BeginListening()
        {
            var nfcUtility = NFCUtility.GetInstance();
            nfcUtility.OnMessageReceived += OnMessageReceived;
            nfcUtility.OnIOSReadingSessionCancelled += OnIOSReadingSessionCancelled;
            nfcUtility.StartScan();
        }

        /// <summary>
        /// The record as it was saved on the tag; a blank record reads as the error marker.
        /// </summary>
        protected string GetSavedTagRecord(string recordInfoMessage)
        {
            return string.IsNullOrWhiteSpace(recordInfoMessage) ? Constants.NFC_SCAN_DETAIL_ERROR : recordInfoMessage.Trim();
        }

        /// <summary>
        /// Runs after a tag has validated: refreshes the GPS fix, then saves the checkpoint with
        /// the note typed on the page.
        /// </summary>
        protected async Task CheckAddComment()
        {
            var gpsRefetch = await GetGPSLocation();
            if (gpsRefetch.GPSStatus == GPSStatusEnum.NoGPSRecord || gpsRefetch.GPSStatus == GPSStatusEnum.UserChooseNotToProceed)
            {
                FailedNFCTagEventHandler?.Invoke(null, null);
                return;
            }

            await SaveNfcCheckpoint();
        }

        #endregion

        #region Private Methods

        async void OnMessageReceived(object sender, TagInfo tagInfo)
        {
            // A tag read while another one is being handled is ignored.
            if (IsBusy)
            {
                return;
            }

            RequestType = NfcScanRequestType.ValidatingNfc;
            IsBusy = true;

            var recordInfoMessage = tagInfo?.Records?.FirstOrDefault()?.Message;
            if (string.IsNullOrEmpty(recordInfoMessage))
            {
                await DialogService.ShowFailedDisplayAlertView(string.Format(Constants.NFC_NO_RECORD_AVAILABLE, tagInfo?.SerialNumber), false);
                IsBusy = false;
                FailedNFCTagEventHandler?.Invoke(null, null);
                return;
            }

            await ValidateRecord(recordInfoMessage, tagInfo);
        }

        void OnIOSReadingSessionCancelled(object sender, EventArgs e)
        {
            OnIOSReadingSessionCancelledHandler?.Invoke(null, null);
        }

        /// <summary>
        /// Asks again, up to the retry limit, while the fix is too weak; each retry raises
        /// _gPSRefreshCounter.
        /// </summary>
        async Task<GPSRefetch> GetGPSLocation()
        {
            var gpsStatus = await GPSRefetchUtility.GetGPSStatus(_gPSRefreshCounter);

            if (gpsStatus.GPSStatus == GPSStatusEnum.NoGPSRecord)
            {
                await DialogService.ShowFailedDisplayAlertView(Constants.MISSING_DEVICE_COORDINATES, false);
                return gpsStatus;
            }

            if (gpsStatus.GPSStatus == GPSStatusEnum.Failed)
            {
                _gPSRefreshCounter++;
                await DialogService.ShowDisplayAlertView(Constants.GPS_HIGH_ERROR_ACCURACY_TITLE, string.Format(Constants.GPS_HIGH_ERROR_ACCURACY, _gPSRefreshCounter), Constants.ALERTVIEW_RETRY, false);
                return await GetGPSLocation();
            }

            if (gpsStatus.GPSStatus == GPSStatusEnum.SuccessWithHighAccuracyError || gpsStatus.GPSStatus == GPSStatusEnum.SuccessWithTimeStampExpired)
            {
                var shouldProceed = await DialogService.ShowDisplayAlertView(Constants.GPS_HIGH_ERROR_ACCURACY_TITLE, Constants.GPS_UNABLE_TO_FETCH_LOW_ERROR_ACCURACY, Constants.ALERTVIEW_YES, Constants.ALERTVIEW_NO, false);
                if (!shouldProceed)
                {
                    return new GPSRefetch(GPSStatusEnum.UserChooseNotToProceed);
                }
            }

            return gpsStatus;
        }

        #endregion
    }
}
