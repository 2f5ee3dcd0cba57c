/*
 * Handles patrol-site NFC scans in two stages. ValidateRecord asks the checkpoint service whether
 * the scanned record and tag serial number belong to a configured patrol checkpoint, and on
 * success stores that checkpoint and the encrypted record in fields. SaveNfcCheckpoint then reads
 * the cached device GPS position and, when the checkpoint has coordinates and a threshold,
 * measures the distance to it. It passes the result to RequestAddMobileNFCLog, which submits the
 * scan. ValidateRecord must succeed before SaveNfcCheckpoint runs, because the later steps read
 * the stored checkpoint, and results reach the page through the PopNFCPageHandler and
 * FailedNFCTagEventHandler events.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models;
using GalbeRio.Client.Models.PatrolSites;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.NFC;
using GalbeRio.Common.Models.QRCode;
using GalbeRio.Helpers;
using GalbeRio.UtilityClass.NFC;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;

namespace GalbeRio.ViewModels.Nfc
{
    public class PatrolSiteNfcScanViewModel : BaseNfcScanViewModel
    {
        private readonly IPatrolSiteCheckpointService _patrolSiteCheckpointService;
        /// <summary>
        /// The checkpoint accepted by the last successful ValidateRecord call; it stays null until
        /// a validation passes, and both save methods read it.
        /// </summary>
        PatrolSiteLocationCheckpoint _validatedPatrolSiteLocationCheckpoint;
        /// <summary>
        /// Set to true by RequestAddMobileNFCLog when the server returns an id of 0, so
        /// SaveNfcCheckpoint knows not to close the page.
        /// </summary>
        bool _checkpointNotCreated;

        public PatrolSiteNfcScanViewModel(
            IPatrolSiteCheckpointService patrolSiteCheckpointService,
            IDialogService dialogService) : base(dialogService)
        {
            _patrolSiteCheckpointService = patrolSiteCheckpointService;

            BeginListening();
        }

        public async override Task SaveNfcCheckpoint()
        {
            try
            {
                RequestType = NfcScanRequestType.AddCheckpointDetail;

                IsBusy = true;

                // Defaults to true, so a checkpoint missing its latitude, longitude or threshold
                // is sent as within range and no distance check is made.
                bool? isWithinRange = true;

                // Checked before any checkpoint field is read; returning here still runs the
                // finally block, which clears IsBusy.
                var position = CachedData.Instance.MobilePositionGPS;
                if (position == null)
                {
                    await DialogService.ShowFailedDisplayAlertView("Unable to find accurate location. Please try again.");
                    return;
                }

                var checkpointArgument = new CheckpointArguments();
                if (_validatedPatrolSiteLocationCheckpoint.Latitude != null && _validatedPatrolSiteLocationCheckpoint.Longitude != null && _validatedPatrolSiteLocationCheckpoint.MaxDistanceThreshold != null)
                {
                    var checkpointPosition = GeolocatorManager.ConstructPosition(_validatedPatrolSiteLocationCheckpoint.Longitude.Value, _validatedPatrolSiteLocationCheckpoint.Latitude.Value);
                    var distance = new GeolocatorManager().GetDistance(checkpointPosition, position);
                    // For example, a distance of 35 against a threshold of 50 gives true, while 60
                    // against 50 gives false. The three distance-related arguments are filled in
                    // only in this branch.
                    isWithinRange = distance <= _validatedPatrolSiteLocationCheckpoint.MaxDistanceThreshold;
                    checkpointArgument.GPSRefreshCount = _gPSRefreshCounter;
                    checkpointArgument.DistanceFromSiteLocation = distance;
                    checkpointArgument.SiteLocationMaxDistanceThreshold = _validatedPatrolSiteLocationCheckpoint.MaxDistanceThreshold.Value;
                }
                // Set whether or not the distance branch ran, so the record is always sent with
                // the scan.
                checkpointArgument.NFCRecord = EncryptedRecord;

                // Reset before every request so that a failure on an earlier attempt cannot stop a
                // later success from closing the page.
                _checkpointNotCreated = false;
                await RequestAddMobileNFCLog(Notes, isWithinRange, checkpointArgument);

                // The page is closed only after the log request returns without throwing and the
                // server created the checkpoint. Every exception path, and an id of 0, raises the
                // failure handler instead.
                if (!_checkpointNotCreated)
                    PopNFCPageHandler?.Invoke(null, null);
            }
            catch (NoInternetException ex)
            {
                await DialogService.ShowNoInternetExceptionAlertView();
                FailedNFCTagEventHandler?.Invoke(null, null);
            }
            catch (ApiValidationException ex)
            {
                await DialogService.ShowFailedDisplayAlertView(ex.Message);
                FailedNFCTagEventHandler?.Invoke(null, null);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await DialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE);
                FailedNFCTagEventHandler?.Invoke(null, null);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async override Task ValidateRecord(string recordInfoMessage, TagInfo tagInfo)
        {

            try
            {
                var record = GetSavedTagRecord(recordInfoMessage);

                // The displayed detail is the current employee id, a space, then the saved tag
                // record.
                ScannedDetail = $"{UserDefaultsManager.CurrentUserEmployeeId} {record}";

                var validatePatrolsSiteNFCResponse = await _patrolSiteCheckpointService.ValidatePatrolSiteNfcScan(recordInfoMessage, tagInfo.SerialNumber);

                if(validatePatrolsSiteNFCResponse?.PatrolSiteLocationCheckpointDetail == null)
                {
                    await DialogService.ShowFailedDisplayAlertView("This NFC tag {0} has not been setup for your company.", MobileErrorCode.NFCTagIsNotValidPatrolTag);
                    FailedNFCTagEventHandler?.Invoke(null, null);
                    return;
                }

                var patrolNFCDetailId = validatePatrolsSiteNFCResponse.PatrolSiteLocationCheckpointDetail.PatrolNfcDetailId;
                // A detail id of 0 is treated the same as a missing detail, with the same message
                // and failure event.
                if(patrolNFCDetailId == 0)
                {
                    await DialogService.ShowFailedDisplayAlertView("This NFC tag {0} has not been setup for your company.", MobileErrorCode.NFCTagIsNotValidPatrolTag);
                    FailedNFCTagEventHandler?.Invoke(null, null);
                    return;
                }

                // Both fields are replaced only after both checks pass, so a rejected tag leaves
                // any earlier validated checkpoint and record in place.
                _validatedPatrolSiteLocationCheckpoint = validatePatrolsSiteNFCResponse.PatrolSiteLocationCheckpointDetail;
                EncryptedRecord = recordInfoMessage;
                await CheckAddComment();
            }
            catch (ApiValidationException ex)
            {
                // Unlike SaveNfcCheckpoint, which shows the exception message, this shows only the
                // first error carried by the validation exception.
                await DialogService.ShowFailedDisplayAlertView(ex.GetFirstErrorMessage());
                FailedNFCTagEventHandler?.Invoke(null, null);
            }
            catch (NoInternetException ex)
            {
                await DialogService.ShowNoInternetExceptionAlertView();
                FailedNFCTagEventHandler?.Invoke(null, null);
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string>
                    {
                        { Constants.ANALYTICS_METHOD_KEY, "PatrolSiteNfcScanViewModel.ValidateRecord" }
                    };
                // The crash report is tagged with this method's name and carries the serialized
                // tag info as a text attachment.
                Crashes.TrackError(ex, properties, ErrorAttachmentLog.AttachmentWithText(JsonConvert.SerializeObject(tagInfo), "tagInfo.txt"));
                await DialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE);
                FailedNFCTagEventHandler?.Invoke(null, null);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async override Task RequestAddMobileNFCLog(string notes, bool? isWithinRange, CheckpointArguments checkpointArguments)
        {
            // All three ids come from the checkpoint stored by ValidateRecord.
            int patrolSiteId = _validatedPatrolSiteLocationCheckpoint.PatrolSiteId;
            int patrolSiteLocationCheckpointId = _validatedPatrolSiteLocationCheckpoint.Id;
            int? patrolNfcDetailId = _validatedPatrolSiteLocationCheckpoint.PatrolNfcDetailId;

            var position = CachedData.Instance.MobilePositionGPS;
            var source = CachedData.Instance.MobilePositionGPS.Timestamp.ToLocalTime();
            // Rebuilding the value from its parts drops the sub-second portion, so a local fix
            // time of 14:05:09.734 is sent as 14:05:09.
            var positionTimeStamp = new DateTime(source.Year, source.Month, source.Day, source.Hour, source.Minute, source.Second);
            if (position == null)
            {
                await DialogService.ShowFailedDisplayAlertView("Unable to find accurate location. Please try again.");
                return;
            }

            var deviceGPSCoordinates = new UserCoordinates
            {
                Latitude = position.Latitude,
                Longitude = position.Longitude,
                ErrorAccuracy = position.Accuracy,
                TimeStamp = positionTimeStamp
            };
            // The scan time uses the same whole-second truncation, taken from the device clock
            // when the request is built.
            var scanTimestamp = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);

            // Calling .Value on either nullable throws if it is null. SaveNfcCheckpoint never
            // passes a null range flag, and any such exception would land in its general catch
            // block.
            var checkpointWithIDOnly = await _patrolSiteCheckpointService.ScanNfcCheckpoint(patrolSiteId, patrolSiteLocationCheckpointId, patrolNfcDetailId.Value, notes, scanTimestamp, deviceGPSCoordinates, isWithinRange.Value, checkpointArguments);

            // An id of 0 means the server did not create the checkpoint; the flag set here stops
            // SaveNfcCheckpoint from closing the page.
            if (checkpointWithIDOnly?.Id == 0)
            {
                _checkpointNotCreated = true;
                await DialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE, MobileErrorCode.NFCCheckpointFailed);

                FailedNFCTagEventHandler?.Invoke(null, null);
            }
        }
    }
}
