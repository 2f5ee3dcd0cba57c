/*
 * Edits an existing site checkpoint's name, NFC tag serial and distance threshold, then sends the
 * result to the site location service. The constructor builds its own SiteLocation from the one
 * passed in and fills the editable properties from it, keeping the starting serial as
 * OriginalNfcSerial. CheckUpdatedDetails picks the path: a changed tag raises
 * StartPublishEventHandler, otherwise UpdateSiteLocation saves directly. Results are reported
 * through success and failure event handlers, and a duplicate-tag rejection from the API leads to
 * an override warning instead.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.NFC;
using GalbeRio.Helpers;
using GalbeRio.ViewModels.Checkpoint;

namespace GalbeRio.Views.Manager.SiteCheckpoint.UpdateCheckpointNFC
{
    public class UpdateCheckpointNFCViewModel : BaseUpdateCheckpointNfcViewModel
    {
        private readonly ISiteLocationService _siteLocationService;

        public SiteLocation SiteLocation;

        public UpdateCheckpointNFCViewModel(
            SiteLocation siteLocation,
            ISiteLocationService siteLocationService,
            IDialogService dialogService) : base(dialogService)
        {
            _siteLocationService = siteLocationService;
            // A new SiteLocation is built from the argument, and every later edit in this class
            // goes to this instance.
            SiteLocation = new SiteLocation(siteLocation);

            CheckpointName = SiteLocation.LocationName;
            NfcTagId = SiteLocation.NFCDetail.SerialNumber;
            OriginalNfcSerial = SiteLocation.NFCDetail.SerialNumber;
            DistanceThreshold = SiteLocation.MaxDistanceThreshold;

            // Hooks ResetTagId into the base handler so the edited tag id can be put back to the
            // stored serial.
            ResetTagIdEventHandler = ResetTagId;
        }

        public override async Task UpdateSiteLocation()
        {
            try
            {
                IsBusy = true;

                // A null or empty tag id stops the save with an alert; the finally block still
                // clears IsBusy, and no failure event is raised.
                if (string.IsNullOrEmpty(NfcTagId))
                {
                    await DialogService.ShowFailedDisplayAlertView("No NFC tag found.", false);
                    return;
                }

                // Latitude and longitude come from the cached device position at save time,
                // replacing the checkpoint's previous coordinates.
                var position = CachedData.Instance.MobilePositionGPS;

                SiteLocation.LocationName = CheckpointName;
                SiteLocation.Latitude = position.Latitude;
                SiteLocation.Longitude = position.Longitude;
                SiteLocation.NFCDetail.SerialNumber = NfcTagId;
                SiteLocation.NFCDetail.ModifiedBy = UserDefaultsManager.CurrentUserEmployeeId;
                SiteLocation.NFCDetail.NFCStatus = NFCStatus.Active;
                SiteLocation.NFCDetail.CompanyId = UserDefaultsManager.CurrentUserCompanyId;
                SiteLocation.MaxDistanceThreshold = DistanceThreshold;
                // Sends the user's approval to detach a duplicate tag, so a retry after the
                // override warning can be accepted.
                SiteLocation.IsOverwriteApproved = HasApprovedDetachDuplicateNFCOverride;

                await _siteLocationService.UpdateSiteLocationNFC(SiteLocation);
                SuccessNFCPublishEventHandler?.Invoke(null, null);
            }
            catch (NoInternetException)
            {
                await DialogService.ShowNoInternetExceptionAlertView();
                FailedNFCTagEventHandler?.Invoke(null, null);
            }
            catch (ApiValidationException e)
            {
                // A duplicate-tag error shows the override warning and returns without raising
                // FailedNFCTagEventHandler.
                if (e.GetFirstErrorCode() == GalbeRio.Client.BaseHttpClient.APIVersion2.ErrorCode.NFCNewDuplicate)
                {
                    await ProvideDuplicateOverrideWarning();
                    return;
                }

                await DialogService.ShowFailedDisplayAlertView(e.Message, false);
                FailedNFCTagEventHandler?.Invoke(null, null);
            }
            catch (Exception exception)
            {
                await DialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE, false);
                FailedNFCTagEventHandler?.Invoke(null, null);

                // Only unexpected exceptions are sent to crash reporting; no-internet and
                // validation errors are not.
                Crashes.TrackError(exception);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public override async Task CheckUpdatedDetails()
        {
            if (HasTagIdUpdate)
            {
                StartPublishEventHandler?.Invoke(null, null);
            }
            else
            {
                await UpdateSiteLocation();
            }
        }

        /// <summary>
        /// Uses the serial currently on SiteLocation, which is the original until a save writes the
        /// new one.
        /// </summary>
        private void ResetTagId(object sender, EventArgs e)
        {
            NfcTagId = SiteLocation.NFCDetail.SerialNumber;
        }
    }
}
