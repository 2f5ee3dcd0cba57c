/*
 * Handles a site NFC scan in two stages that share state through private and base fields.
 * ValidateRecord asks the NFC service whether the scanned message and tag serial belong to the
 * user's company. On success it keeps the returned site location, its NFC detail and the raw
 * message. SaveNfcCheckpoint then needs a cached GPS fix, measures the distance to the site when
 * the site has coordinates and a threshold, and passes the result to RequestAddMobileNFCLog, which
 * posts the checkpoint with device and site coordinates. Outcomes reach the page through the base
 * class's success and failure events.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Helpers;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.QRCode;
using GalbeRio.Common.Models.TimeClock;
using GalbeRio.ViewModels.Nfc;
using GalbeRio.UtilityClass.NFC;

namespace GalbeRio.Views.Common.NFCScan
{
    public class NFCScanViewModel : BaseNfcScanViewModel
    {
        private readonly INFCService _nfcService;
        /// <summary>
        /// Assigned only by a successful ValidateRecord, so SaveNfcCheckpoint must follow one;
        /// otherwise the reads below throw and end in the generic catch.
        /// </summary>
        private GalbeRio.Common.Models.SiteLocation _validatedSiteLocation;
        /// <summary>
        /// Set by RequestAddMobileNFCLog when the server returns ID 0, which tells
        /// SaveNfcCheckpoint that the failure event has already been raised.
        /// </summary>
        private bool _checkpointNotCreated;

        public NFCScanViewModel(INFCService nfcService, IDialogService dialogService) : base(dialogService)
        {
            _nfcService = nfcService;
            // Listening starts inside the constructor, before the page subscribes; any event
            // raised in that gap finds no handler.
            BeginListening();
        }


        public override async Task SaveNfcCheckpoint()
        {
            try
            {
                RequestType = NfcScanRequestType.AddCheckpointDetail;

                IsBusy = true;

                // Stays null when the site lacks coordinates or a threshold, so the server gets no
                // range verdict rather than false.
                bool? isWithInRange = null;
                var currentGPSLocation = CachedData.Instance.MobilePositionGPS;
                if (currentGPSLocation == null)
                {
                    await DialogService.ShowFailedDisplayAlertView("Unable to find accurate location. Please try again.");
                    return;
                }

                CheckpointArguments arguments = new CheckpointArguments();
                
                // A latitude or longitude of exactly 0 counts as unset and skips the range check.
                // With a threshold of 50 and a distance of 42.3, isWithInRange is true, and a
                // distance of exactly 50 is still true because the test is <=.
                if (_validatedSiteLocation.Latitude != default(double) && _validatedSiteLocation.Longitude != default(double) && _validatedSiteLocation.MaxDistanceThreshold.HasValue)
                {
                    var sitePosition = GeolocatorManager.ConstructPosition(_validatedSiteLocation.Longitude, _validatedSiteLocation.Latitude);
                    var distance = new GeolocatorManager().GetDistance(sitePosition, currentGPSLocation);
                    
                    isWithInRange = distance <= _validatedSiteLocation.MaxDistanceThreshold.GetValueOrDefault();
                    
                    arguments.GPSRefreshCount = _gPSRefreshCounter;
                    arguments.DistanceFromSiteLocation = distance;
                    arguments.SiteLocationMaxDistanceThreshold = _validatedSiteLocation.MaxDistanceThreshold.Value;
                }
                
                arguments.NFCRecord = EncryptedRecord;
                
                // Cleared before each attempt so a failed earlier save does not suppress this
                // attempt's success event.
                _checkpointNotCreated = false;
                await RequestAddMobileNFCLog(Notes, isWithInRange, arguments);
                // Raised only when RequestAddMobileNFCLog returns without throwing; its no-GPS
                // failure path shows a message but still reaches this line, an ID of 0 does not.
                if (!_checkpointNotCreated)
                    PopNFCPageHandler?.Invoke(null,null);
            }
            catch (NoInternetException e)
            {
                await DialogService.ShowNoInternetExceptionAlertView();
                FailedNFCTagEventHandler?.Invoke(null, null);
            }
            catch (ApiValidationException e)
            {
                await DialogService.ShowFailedDisplayAlertView(e.Message);
                FailedNFCTagEventHandler?.Invoke(null, null);
            }
            catch (Exception e)
            {
                // Only unexpected exceptions are reported to App Center; network and validation
                // errors just show their message and raise the failure event.
                Crashes.TrackError(e);
                await DialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE);
                FailedNFCTagEventHandler?.Invoke(null, null);
            }
            finally
            {
                // Also runs on the early no-GPS return.
                IsBusy = false;
            }
        }

        public override async Task ValidateRecord(string recordInfoMessage, TagInfo tagInfo)
            {
                try
                {
                    string recordId = GetSavedTagRecord(recordInfoMessage);
                    ScannedDetail = $"{UserDefaultsManager.CurrentUserEmployeeId} {recordId}";

                    // A null result is treated as a tag that is not set up for the user's company.
                    var siteLocation = await _nfcService.ValidateNFC(recordInfoMessage, tagInfo.SerialNumber, UserDefaultsManager.CurrentUserCompanyId);

                    if (siteLocation == null)
                    {
                        await DialogService.ShowFailedDisplayAlertView("This NFC tag {0} has not been setup for your company.", MobileErrorCode.ClockInShiftDoesNotExist);
                        FailedNFCTagEventHandler?.Invoke(null, null);
                        IsBusy = false;
                        return;
                    }

                    // These fields are assigned only after validation succeeds, so a failed scan
                    // leaves any earlier values in place for the save methods.
                    ValidatedNfcDetail = siteLocation.NFCDetail;
                    _validatedSiteLocation = siteLocation;
                    EncryptedRecord = recordInfoMessage;
                    await CheckAddComment();
                }
                catch (ApiValidationException e)
                {
                    await DialogService.ShowFailedDisplayAlertView(e.Message);
                    FailedNFCTagEventHandler?.Invoke(null, null);
                }
                catch (NoInternetException e)
                {
                    await DialogService.ShowNoInternetExceptionAlertView();
                    FailedNFCTagEventHandler?.Invoke(null, null);
                }
                catch (Exception e)
                {
                    // Attaches the tag info as JSON so an unexpected failure can be traced to the
                    // scanned tag.
                    Crashes.TrackError(e, new System.Collections.Generic.Dictionary<string, string> {
                        { GalbeRio.Common.Constants.ANALYTICS_METHOD_KEY, "NFCScanViewModel.MessageReceived" }
                    }, ErrorAttachmentLog.AttachmentWithText(JsonConvert.SerializeObject(tagInfo), "tagInfo.txt"));
                    await DialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE);
                    FailedNFCTagEventHandler?.Invoke(null, null);
                }
                finally
                {
                    IsBusy = false;
                }
            }

            public override async Task RequestAddMobileNFCLog(string notes, bool? isWithinRange, CheckpointArguments checkpointArguments)
            {
                // Checked again because this public override can be reached without going through
                // SaveNfcCheckpoint's check.
                var currentGPSLocation = CachedData.Instance.MobilePositionGPS;

                if (currentGPSLocation == null)
                {
                    await DialogService.ShowFailedDisplayAlertView("Unable to find accurate location. Please try again.");
                    return;
                }

                // Converts the fix time to local time and rebuilds it without fractional seconds
                // and with Kind Unspecified; for example, 14:05:09.732 becomes 14:05:09.
                var utcTime = currentGPSLocation.Timestamp.ToLocalTime();
                var betterUtcTime = new DateTime(utcTime.Year, utcTime.Month, utcTime.Day, utcTime.Hour, utcTime.Minute,
                    utcTime.Second);

                Coordinates coordinates = new Coordinates
                {
                    Latitude = currentGPSLocation.Latitude,
                    Longitude = currentGPSLocation.Longitude,
                    ErrorAccuracy = currentGPSLocation.Accuracy,
                    TimeStamp = betterUtcTime
                };

                // Truncates the scan time to whole seconds in the same way, taking it from the
                // device clock rather than from the GPS timestamp.
                var time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour,
                    DateTime.Now.Minute, DateTime.Now.Second);

                // Missing arguments are sent as null rather than as the JSON text "null".
                var customArgs = checkpointArguments != null ? JsonConvert.SerializeObject(checkpointArguments) : null;
                // The device coordinates are always serialized, while the site coordinates are
                // sent only when the validated site has them.
                var res = await _nfcService.SaveNFCCheckPoint(ValidatedNfcDetail.ID, UserDefaultsManager.CurrentUserEmployeeId, _validatedSiteLocation.SiteLocationID, _validatedSiteLocation.SiteID, notes,  time, isWithinRange, customArgs, JsonConvert.SerializeObject(coordinates), _validatedSiteLocation.Coordinates != null ? JsonConvert.SerializeObject(_validatedSiteLocation.Coordinates) : null, UserDefaultsManager.CurrentUserCompanyId);
    			
                // An ID of 0 is the only failure result checked here; the flag keeps
                // SaveNfcCheckpoint from raising success after this failure event.
                if (res.ID == 0)
                {
                    _checkpointNotCreated = true;
                    await DialogService.ShowFailedDisplayAlertView(GalbeRio.Common.Constants.ALERTVIEW_FAILED_MESSAGE, MobileErrorCode.ClockInFailed);
                    FailedNFCTagEventHandler?.Invoke(null, null);
                }
            }
    }
}
