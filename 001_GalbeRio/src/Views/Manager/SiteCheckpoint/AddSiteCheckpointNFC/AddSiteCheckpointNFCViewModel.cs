/*
 * Works through two calls that must come in order. AddSiteLocation saves a new NFC checkpoint and
 * keeps the server's reply in SiteLocation, and UpdateIsTaggedNfc later marks that reply's NFC
 * detail as tagged. The base class's events carry the flow outward: StartPublishEventHandler gets
 * the saved checkpoint id to begin writing the tag, SuccessNfcPublish fires once tagging is
 * confirmed, and FailedNfcTagEventHandler fires on handled errors other than a duplicate tag. Both
 * calls check the shared IsBusy flag on entry.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.NFC;
using GalbeRio.Helpers;
using GalbeRio.ViewModels.Checkpoint;
using APIVersion2 = GalbeRio.Client.BaseHttpClient.APIVersion2;

namespace GalbeRio.Views.Manager.SiteCheckpoint.AddSiteCheckpointNFC
{
    /// <summary>
    /// Registers a new NFC checkpoint for one site, then marks its NFC detail as tagged once the
    /// tag has been written.
    /// </summary>
    public class AddSiteCheckpointNFCViewModel : BaseAddSiteCheckpointNFCViewModel
    {
        private readonly ISiteLocationService _siteLocationService;
        private readonly INFCService _nfcService;

        public int SiteId { get; set; }

        /// <summary>
        /// The checkpoint as saved by the server; null until the save succeeds.
        /// </summary>
        public SiteLocation SiteLocation { get; set; }

        public AddSiteCheckpointNFCViewModel(int siteId, ISiteLocationService siteLocationService, INFCService nfcService, IDialogService dialogService) : base(dialogService)
        {
            SiteId = siteId;
            _siteLocationService = siteLocationService;
            _nfcService = nfcService;
        }

        /// <summary>
        /// Saves the checkpoint at the device's last cached GPS position, then starts writing the
        /// tag for the saved checkpoint.
        /// </summary>
        public override async Task AddSiteLocation()
        {
            try
            {
                // A repeat call made while IsBusy is set returns here without sending anything.
                if (IsBusy)
                {
                    return;
                }

                IsBusy = true;

                // The position is read from CachedData as it stands, and no fresh fix is taken
                // here.
                var currentPosition = CachedData.Instance.MobilePositionGPS;

                // SiteLocationID 0 is sent for the new record, and the id later passed to
                // StartPublishEventHandler comes from the server's reply instead.
                var siteLocation = new SiteLocation
                {
                    SiteLocationID = 0,
                    SiteID = SiteId,
                    LocationName = CheckpointName,
                    CheckpointMode = Constants.SCAN_CHECKPOINT_TYPE_NFC,
                    Latitude = currentPosition.Latitude,
                    Longitude = currentPosition.Longitude,
                    MaxDistanceThreshold = DistanceThreshold,
                    NFCDetail = new NFCDetail
                    {
                        SerialNumber = NFCTagID,
                        NFCStatus = NFCStatus.Active,
                        CreatedBy = UserDefaultsManager.CurrentUserEmployeeId,
                        CompanyId = UserDefaultsManager.CurrentUserCompanyId
                    },
                    CreatedById = UserDefaultsManager.CurrentUserEmployeeId,
                    IsActive = true,
                    IsOverwriteApproved = HasApprovedDetachDuplicateNfcOverride
                };

                // The reply replaces SiteLocation even when it is null, and UpdateIsTaggedNfc
                // later reads its NFC detail id.
                SiteLocation = await _siteLocationService.AddSiteLocationNFC(siteLocation);

                // The publish step starts only when the server returns the saved checkpoint with
                // its NFC detail.
                if (SiteLocation?.NFCDetail != null)
                {
                    // The publish step receives the checkpoint id, not the tag serial.
                    StartPublishEventHandler?.Invoke(null, SiteLocation.SiteLocationID);
                }
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
                FailedNfcTagEventHandler?.Invoke(null, null);
            }
            catch (APIVersion2.ApiValidationException ex)
            {
                // A duplicate tag is not a failure: the user is asked whether to detach the
                // other duplicates.
                if (ex.GetFirstErrorCode() == APIVersion2.ErrorCode.NFCNewDuplicate)
                {
                    // No failure event is raised on this path, and the finally block still clears
                    // IsBusy.
                    await ProvideDuplicateOverrideWarning();
                    return;
                }

                // Other validation errors show the first server message and end the flow through
                // FailedNfcTagEventHandler.
                await _dialogService.ShowFailedDisplayAlertView(ex.GetFirstErrorMessage(), false);
                FailedNfcTagEventHandler?.Invoke(null, null);
            }
            catch (Exception ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE, false);
                FailedNfcTagEventHandler?.Invoke(null, null);
                // The crash is tracked only after the alert and the failure event.
                Crashes.TrackError(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Confirms on the server that the tag of the saved checkpoint was written.
        /// </summary>
        public override async Task UpdateIsTaggedNfc()
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }

                IsBusy = true;

                // Requires a prior successful AddSiteLocation, because SiteLocation and its
                // NFCDetail are dereferenced without a check; calling this first throws and lands
                // in the generic catch.
                var nfcDetail = await _nfcService.UpdateNFCTagIsDone(SiteLocation.NFCDetail.ID, true);

                // A null reply, or one with ID 0, counts as a failure but only shows the alert,
                // and FailedNfcTagEventHandler is not raised on this path.
                if (nfcDetail == null || nfcDetail.ID == 0)
                {
                    await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE, false);
                    return;
                }

                // Only a reply carrying a nonzero id reaches SuccessNfcPublish.
                SuccessNfcPublish?.Invoke(null, null);
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
                FailedNfcTagEventHandler?.Invoke(null, null);
            }
            catch (APIVersion2.ApiValidationException ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(ex.GetFirstErrorMessage(), false);
                FailedNfcTagEventHandler?.Invoke(null, null);
            }
            catch (Exception ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE, false);
                FailedNfcTagEventHandler?.Invoke(null, null);
                Crashes.TrackError(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
