using System;
using Newtonsoft.Json;
using Xamarin.Forms;
using GalbeRio.Common;
using GalbeRio.Common.Models.NFC;
using GalbeRio.UtilityClass.NFC;

namespace GalbeRio.Views.Manager.SiteCheckpoint.NFCSetupScan
{
    /// <summary>
    /// Waits for an NFC tag. It either reads the tag's serial number, or writes the checkpoint's
    /// record to the tag whose serial number was entered. The page is shown modally and closes
    /// itself before it raises its result, so the opener can close or push pages of its own.
    /// </summary>
    public class NFCSetupScanPage : ContentPage
    {
        public EventHandler<string> SerialNumberScannedTagEventHandler;
        public EventHandler<string> InvalidNewScannedTagEventHandler;
        public EventHandler SuccessPublishTagEventHandler;

        readonly SetUpType _setUpType;
        readonly int _checkpointId;
        readonly string _nfcTagId;
        readonly NfcSetupEntityType _nfcSetupEntityType;
        readonly NFCUtility _nfcUtility = NFCUtility.GetInstance();

        bool _isClosing;

        /// <summary>
        /// Reads the serial number of the next tag.
        /// </summary>
        public NFCSetupScanPage(NfcSetupEntityType nfcSetupEntityType)
            : this(SetUpType.ScanNFCTag, 0, null, nfcSetupEntityType)
        {
        }

        /// <summary>
        /// Writes the record of the checkpoint to the tag with the given serial number.
        /// </summary>
        public NFCSetupScanPage(int checkpointId, string nfcTagId, NfcSetupEntityType nfcSetupEntityType)
            : this(SetUpType.NFCTagSetupAdd, checkpointId, nfcTagId, nfcSetupEntityType)
        {
        }

        NFCSetupScanPage(SetUpType setUpType, int checkpointId, string nfcTagId, NfcSetupEntityType nfcSetupEntityType)
        {
            _setUpType = setUpType;
            _checkpointId = checkpointId;
            _nfcTagId = nfcTagId;
            _nfcSetupEntityType = nfcSetupEntityType;

            Title = Constants.SCAN_NFC;
            Content = new StackLayout
            {
                Padding = 20,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new Label
                    {
                        Text = _setUpType == SetUpType.ScanNFCTag ? Constants.NFC_SCAN_REASON_GET_SERIAL_NUMBER : Constants.NFC_SCAN_REASON_PUBLISH,
                        HorizontalTextAlignment = TextAlignment.Center
                    }
                }
            };
            ToolbarItems.Add(new ToolbarItem("Close", null, () => ClosePage(null)));

            _nfcUtility.OnPublishTagDiscovered += OnTagDiscovered;
            _nfcUtility.OnTagMessagePublished += OnTagMessagePublished;
            _nfcUtility.OnIOSReadingSessionCancelled += OnIOSReadingSessionCancelled;
            _nfcUtility.StartPublish();
        }

        void OnTagDiscovered(object sender, TagInfo tagInfo)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (_setUpType == SetUpType.ScanNFCTag)
                {
                    ClosePage(() => SerialNumberScannedTagEventHandler?.Invoke(this, tagInfo.SerialNumber));
                    return;
                }

                // Only the tag whose serial number was entered is written.
                if (!string.Equals(tagInfo.SerialNumber, _nfcTagId))
                {
                    ClosePage(() => InvalidNewScannedTagEventHandler?.Invoke(this, tagInfo.SerialNumber));
                    return;
                }

                if (!_nfcUtility.IsWritingTagSupported() || !tagInfo.IsWritable)
                {
                    await DisplayAlert(Constants.ALERTVIEW_FAILED_TITLE, Constants.NFC_SETUP_NOT_SUPPORTED, Constants.ALERTVIEW_OK);
                    ClosePage(null);
                    return;
                }

                _nfcUtility.PublishRecord(ProvidePublishRecord());
            });
        }

        void OnTagMessagePublished(object sender, bool isEmpty)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ClosePage(() => SuccessPublishTagEventHandler?.Invoke(this, EventArgs.Empty));
            });
        }

        void OnIOSReadingSessionCancelled(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() => ClosePage(null));
        }

        /// <summary>
        /// The record names the checkpoint, so a later scan resolves the tag to it.
        /// </summary>
        NFCNdefRecord ProvidePublishRecord()
        {
            var message = _nfcSetupEntityType == NfcSetupEntityType.Site
                ? JsonConvert.SerializeObject(new NFCPublishDetail { SiteLocationId = _checkpointId })
                : JsonConvert.SerializeObject(new PatrolSiteNfcPublishDetail { PatrolSiteLocationCheckpointId = _checkpointId });

            return new NFCNdefRecord
            {
                TypeFormat = NFCNdefTypeFormat.Mime,
                MimeType = Constants.NFC_MIMETYPE_TEXT,
                Payload = _nfcUtility.EncodeToByteArray(message)
            };
        }

        /// <summary>
        /// Stops the NFC session, closes the page and then raises the result, if any.
        /// </summary>
        void ClosePage(Action raiseResult)
        {
            if (_isClosing)
            {
                return;
            }
            _isClosing = true;

            _nfcUtility.OnPublishTagDiscovered -= OnTagDiscovered;
            _nfcUtility.OnTagMessagePublished -= OnTagMessagePublished;
            _nfcUtility.OnIOSReadingSessionCancelled -= OnIOSReadingSessionCancelled;
            _nfcUtility.StopListening();

            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopModalAsync();
                raiseResult?.Invoke();
            });
        }
    }
}
