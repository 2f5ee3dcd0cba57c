/*
 * Resolves a scanned QR text to a site checkpoint of the current user's company and logs the scan
 * as a time clock QR checkpoint, as one variant of the base QR scan flow. ValidateQrContent asks
 * the time clock service to validate the text and turns the site location it returns into a result
 * that requests the comment popup and carries the checkpoint's coordinates, distance threshold and
 * two ids. RequestAddMobileQrCodeLog takes two reference ids, a within-range flag and a site
 * coordinate, the same kinds of values that result carries, and saves them with the entered Notes
 * and the cached GPS fix.
 */
using System;
using System.Threading.Tasks;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.QRCode;
using GalbeRio.Common.Models.TimeClock;
using GalbeRio.Helpers;

namespace GalbeRio.ViewModels.QrScan
{
    /// <summary>
    /// Site variant of the QR scan flow: the code resolves to a site checkpoint of the company and
    /// the scan is logged as a time clock QR checkpoint.
    /// </summary>
    public class SiteQrScanViewModel : BaseQrScanViewModel
    {
        private readonly ITimeClockService _timeClockService;

        /// <summary>
        /// A site checkpoint without a position or threshold is logged with an unknown range.
        /// </summary>
        protected override bool? UnmeasuredIsWithinRange => null;

        public SiteQrScanViewModel(ITimeClockService timeClockService, IDialogService dialogService) : base(dialogService)
        {
            _timeClockService = timeClockService;
        }

        protected override async Task<ValidateQrContentResult> ValidateQrContent(string text)
        {
            try
            {
                // The lookup is scoped to the company id stored for the signed-in user, so the
                // same QR text can resolve differently per company.
                var siteLocation = await _timeClockService.ValidateQR(text, UserDefaultsManager.CurrentUserCompanyId);

                // A SiteLocationID of 0 is handled the same as no result, so an empty object from
                // the service ends the flow as invalid content.
                if (siteLocation == null || siteLocation.SiteLocationID == 0)
                {
                    await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_QRCODE_RESULT_SITELOCATION_NULL_MESSAGE, false);
                    return new ValidateQrContentResult(ScanQrAction.InvalidContent);
                }

                // When the site has no Coordinates, Latitude and Longitude stay null and
                // SiteCoordinate is null.
                return new ValidateQrContentResult
                {
                    ScanQrAction = ScanQrAction.ShowCommentPopup,
                    Latitude = siteLocation.Coordinates?.Latitude,
                    Longitude = siteLocation.Coordinates?.Longitude,
                    MaxDistanceThreshold = siteLocation.MaxDistanceThreshold,
                    ReferenceId1 = siteLocation.SiteLocationID,
                    ReferenceId2 = siteLocation.SiteID,
                    SiteCoordinate = siteLocation.Coordinates
                };
            }
            catch (Exception)
            {
                // Any exception from the lookup shows the default failure alert with no message
                // and reports invalid content.
                await _dialogService.ShowFailedDisplayAlertView();
                return new ValidateQrContentResult(ScanQrAction.InvalidContent);
            }
        }

        protected override async Task RequestAddMobileQrCodeLog(int referenceId1, int referenceId2, bool? isWithinRange, Coordinates siteCoordinate, CheckpointArguments qrCheckpointArguments)
        {
            // Uses the last position cached for the device; no new fix is requested here.
            var currentGPSPosition = CachedData.Instance.MobilePositionGPS;

            // Sent to whole seconds of local time.
            var time = currentGPSPosition.Timestamp.ToLocalTime();
            // The rebuilt DateTime has Kind Unspecified and drops fractions, e.g. 10:15:42.731
            // local becomes 10:15:42.
            var userCoordinates = new Coordinates
            {
                Latitude = currentGPSPosition.Latitude,
                Longitude = currentGPSPosition.Longitude,
                ErrorAccuracy = currentGPSPosition.Accuracy,
                TimeStamp = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second)
            };

            var isSaved = await _timeClockService.AddQRCheckpoint(Notes, referenceId1, referenceId2, isWithinRange, userCoordinates, siteCoordinate, qrCheckpointArguments);

            // A false result only shows the failure alert; nothing is retried and no exception is
            // raised.
            if (!isSaved)
            {
                await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_QRCODE_RESULT_FAILED, false);
            }
        }
    }
}
