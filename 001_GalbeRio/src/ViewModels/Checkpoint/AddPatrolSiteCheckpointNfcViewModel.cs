/*
 * Saves a new NFC checkpoint for one patrol site, then marks its NFC detail as tagged, and reports
 * each outcome to the page through the base class's events. AddSiteLocation builds the checkpoint
 * from the entered name, tag serial and distance, the cached GPS position and the current user's
 * ids, then sends it. On success it keeps the returned NFC detail id and raises
 * StartPublishEventHandler with the new checkpoint id. UpdateIsTaggedNfc relies on that stored id,
 * so it must come after a successful save. Both methods use IsBusy as a guard, so a call made
 * while one is running returns at once.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models.PatrolSites;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Helpers;
using APIVersion2 = GalbeRio.Client.BaseHttpClient.APIVersion2;

namespace GalbeRio.ViewModels.Checkpoint
{
    public class AddPatrolSiteCheckpointNfcViewModel : BaseAddSiteCheckpointNFCViewModel
    {
        private readonly IPatrolSiteCheckpointService _patrolSiteCheckpointService;

        /// <summary>
        /// The patrol site that receives the checkpoint; it is copied into every checkpoint this
        /// view model saves.
        /// </summary>
        public int PatrolSiteId { get; set; }

        public AddPatrolSiteCheckpointNfcViewModel(int patrolSiteId, IPatrolSiteCheckpointService patrolSiteCheckpointService, IDialogService dialogService) : base(dialogService)
        {
            PatrolSiteId = patrolSiteId;

            _patrolSiteCheckpointService = patrolSiteCheckpointService;
        }

        public override async Task AddSiteLocation()
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }

                IsBusy = true;

                // The position is read once, so the longitude and latitude below come from the
                // same cached reading.
                var currentPosition = CachedData.Instance.MobilePositionGPS;

                // IsOverWriteApproved is false on the first attempt. It is true on the retry that
                // follows an accepted duplicate-tag warning.
                var siteLocationCheckpoint = new PatrolSiteLocationCheckpoint
                {
                    Id = 0,
                    PatrolSiteId = PatrolSiteId,
                    Name = CheckpointName,
                    CheckpointMode = "NFC",
                    Longitude = currentPosition.Longitude,
                    Latitude = currentPosition.Latitude,
                    MaxDistanceThreshold = DistanceThreshold,
                    PatrolNfcDetailId = 0,
                    SerialNumber = NFCTagID,
                    UserId = UserDefaultsManager.CurrentUserEmployeeId,
                    CompanyId = UserDefaultsManager.CurrentUserCompanyId,
                    IsActive = true,
                    IsOverWriteApproved = HasApprovedDetachDuplicateNfcOverride
                };

                var patrolSiteCheckpointResponse = await _patrolSiteCheckpointService.SavePatrolSiteCheckpoint(siteLocationCheckpoint);

                // If the response is null or its detail id is null, no event is raised at all,
                // neither success nor failure.
                if (patrolSiteCheckpointResponse?.PatrolNfcDetailId != null)
                {
                    // Kept for UpdateIsTaggedNfc, which casts it to int when it sends the tagged
                    // update.
                    NfcDetailId = patrolSiteCheckpointResponse.PatrolNfcDetailId;

                    // The sender is null and the argument is the id of the checkpoint just saved.
                    this.StartPublishEventHandler?.Invoke(null, patrolSiteCheckpointResponse.Id);
                }
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();

                this.FailedNfcTagEventHandler?.Invoke(null, null);
            }
            catch (APIVersion2.ApiValidationException ex)
            {
                // A duplicate tag is not handled as a failure here. The user is asked whether to
                // detach the duplicates, and accepting resubmits through SaveNFCTagCommand with
                // the override flag set, so FailedNfcTagEventHandler is not raised.
                if (ex.GetFirstErrorCode() == APIVersion2.ErrorCode.DuplicateNfcDetail)
                {
                    await ProvideDuplicateOverrideWarning();

                    return;
                }

                await _dialogService.ShowFailedDisplayAlertView(ex.GetFirstErrorMessage(), false);

                this.FailedNfcTagEventHandler?.Invoke(null, null);
            }
            catch (Exception ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE, false);

                this.FailedNfcTagEventHandler?.Invoke(null, null);

                // Only unexpected exceptions go to crash tracking; network and validation errors
                // are only shown to the user.
                Crashes.TrackError(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public override async Task UpdateIsTaggedNfc()
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }

                IsBusy = true;

                // The cast throws when NfcDetailId is still null, and that exception ends in the
                // general catch below.
                var patrolSiteLocationNfcResponse = await _patrolSiteCheckpointService.UpdateNfcDetailHasTagged((int)this.NfcDetailId);

                // A response Id of 0 counts as failure. It shows the alert but, unlike the catch
                // blocks, does not raise FailedNfcTagEventHandler.
                if (patrolSiteLocationNfcResponse.Id == 0)
                {
                    await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE, false);

                    return;
                }

                this.SuccessNfcPublish?.Invoke(null, null);
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();

                this.FailedNfcTagEventHandler?.Invoke(null, null);
            }
            catch (APIVersion2.ApiValidationException ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(ex.GetFirstErrorMessage(), false);

                this.FailedNfcTagEventHandler?.Invoke(null, null);
            }
            catch (Exception ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE, false);

                this.FailedNfcTagEventHandler?.Invoke(null, null);

                Crashes.TrackError(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
