/*
 * Validates a scanned patrol-site checkpoint QR code and then records a scan against a checkpoint.
 * ValidateQrContent decodes the code locally and then asks the checkpoint service to confirm it.
 * On success it returns the checkpoint's position, distance threshold, site id and checkpoint id,
 * with a request to show the comment popup. RequestAddMobileQrCodeLog takes a site id, a
 * checkpoint id and a range result, and submits the scan with the user's notes and the last cached
 * GPS fix. Failures are reported through the dialog service passed on to the base class.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.QRCode;
using GalbeRio.Common.Models.TimeClock;
using GalbeRio.Helpers;
using GalbeRio.Common.Helpers;
using GalbeRio.UtilityClass;



namespace GalbeRio.ViewModels.QrScan
{
    public class PatrolSiteQrScanViewModel : BaseQrScanViewModel
    {
        private readonly IPatrolSiteCheckpointService _patrolSiteCheckpointService;

        public PatrolSiteQrScanViewModel(IPatrolSiteCheckpointService patrolSiteCheckpointService, IDialogService dialogService) : base(dialogService)
        {
            _patrolSiteCheckpointService = patrolSiteCheckpointService;
        }

        protected async override Task<ValidateQrContentResult> ValidateQrContent(string text)
        {
            try
            {
                // The QR text must be Base64-encoded JSON; a code that is not one of the app's
                // gets the same alert as one naming no checkpoint.
                var checkPoint = JsonConvert.DeserializeObject<PatrolSiteLocationCheckpointQrContent>(text.Base64Decode());

                // Decoding locally only checks the shape of the code; an Id of 0 means the JSON
                // carried no checkpoint id, because a missing int field deserializes to 0.
                if (checkPoint == null || checkPoint.PatrolSiteLocationCheckpointId == 0)
                {
                    await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_PATROL_SITE_QRCODE_RESULT_SITELOCATION_NULL_MESSAGE, MobileErrorCode.Incomplete);
                    return new ValidateQrContentResult(ScanQrAction.InvalidContent);
                }

                // The server check receives the original encoded text, not the decoded object.
                var checkpointObj = await _patrolSiteCheckpointService.ValidatePatrolSiteQrScan(text);

                if(checkpointObj == null || checkpointObj.Id == 0)
                {
                    await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_PATROL_SITE_QRCODE_RESULT_SITELOCATION_NULL_MESSAGE, MobileErrorCode.Incomplete);
                    return new ValidateQrContentResult(ScanQrAction.InvalidContent);
                }

                // ReferenceId1 carries the site id and ReferenceId2 the checkpoint id, the same
                // order that RequestAddMobileQrCodeLog takes them in.
                return new ValidateQrContentResult
                {
                    ScanQrAction = ScanQrAction.ShowCommentPopup,
                    Latitude = checkpointObj.Latitude,
                    Longitude = checkpointObj.Longitude,
                    MaxDistanceThreshold = checkpointObj.MaxDistanceThreshold,
                    ReferenceId1 = checkpointObj.PatrolSiteId,
                    ReferenceId2 = checkpointObj.Id,
                    SiteCoordinate = checkpointObj.Coordinates
                };
            }
            catch (Exception ex) when (ex is FormatException || ex is JsonException)
            {
                await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_PATROL_SITE_QRCODE_RESULT_SITELOCATION_NULL_MESSAGE, MobileErrorCode.Incomplete);
                return new ValidateQrContentResult(ScanQrAction.InvalidContent);
            }
            catch (Exception)
            {
                // Any other error, such as a failing service call, gets the generic alert instead
                // of the checkpoint message.
                await _dialogService.ShowFailedDisplayAlertView();
                return new ValidateQrContentResult(ScanQrAction.InvalidContent);
            }

        }

        protected override async Task RequestAddMobileQrCodeLog(int referenceId1, int referenceId2, bool? isWithinRange, Coordinates siteCoordinate, CheckpointArguments qrCheckpointArguments)
        {
            IsBusy = true;
            Position currentGPSPosition = CachedData.Instance.MobilePositionGPS;

            // The position comes from a shared cache, not a fresh GPS read; when none is cached,
            // nothing is sent.
            if (currentGPSPosition == null)
            {
                await _dialogService.ShowFailedDisplayAlertView("Unable to find accurate location. Please try again.");
                return;
            }

            DateTimeOffset time = currentGPSPosition.Timestamp.ToLocalTime();
            // Drops the offset and any fraction of a second: a fix stamped 10:15:30.750 +00:00,
            // read on a device set to UTC+2, becomes 12:15:30.
            DateTime time2 = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);

            var userCoordinates = new UserCoordinates
            {
                Latitude = currentGPSPosition.Latitude,
                Longitude = currentGPSPosition.Longitude,
                ErrorAccuracy = currentGPSPosition.Accuracy,
                TimeStamp = time2
            };

            // The scan time is the device clock at submission, separate from the fix time above;
            // isWithinRange must have a value, because .Value throws on null.
            var qrCode = await _patrolSiteCheckpointService.ScanQrCheckpoint(referenceId1, referenceId2, this.Notes, DateTime.Now, userCoordinates, isWithinRange.Value, qrCheckpointArguments);

            // Only a returned record with Id 0 raises the alert; a null result makes the
            // comparison false, so no alert appears.
            if (qrCode?.Id == 0)
            {
                await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE);
            }
        }
    }
}
