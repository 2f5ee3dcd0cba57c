/*
 * Edits an existing patrol site checkpoint that uses an NFC tag. The constructor copies the given
 * checkpoint into a working instance, fills the base class's editable fields from it and records
 * the tag serial the checkpoint opened with. CheckUpdatedDetails either signals the page through
 * StartPublishEventHandler to write a new tag, or saves at once through UpdateSiteLocation.
 * UpdateSiteLocation puts the name, cached GPS position, tag, threshold and current user onto the
 * copy and sends it. Results are reported through the base class's event handlers, except a
 * duplicate-tag error, which shows a warning so the user can approve the overwrite and save again.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models.PatrolSites;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Helpers;
using APIVersion2 = GalbeRio.Client.BaseHttpClient.APIVersion2;

namespace GalbeRio.ViewModels.Checkpoint
{
    /// <summary>
    /// Edits an existing NFC checkpoint of a patrol site, including a change of its tag.
    /// </summary>
    public class UpdatePatrolSiteCheckpointNfcViewModel : BaseUpdateCheckpointNfcViewModel
    {
        private readonly IPatrolSiteCheckpointService _patrolSiteCheckpointService;

        /// <summary>
        /// A working copy, so edits reach the list's item only through a reload.
        /// </summary>
        public PatrolSiteLocationCheckpoint PatrolSiteLocationCheckpoint;

        public UpdatePatrolSiteCheckpointNfcViewModel(
            PatrolSiteLocationCheckpoint patrolSiteLocationCheckpoint,
            IPatrolSiteCheckpointService patrolSiteCheckpointService,
            IDialogService dialogService) : base(dialogService)
        {
            _patrolSiteCheckpointService = patrolSiteCheckpointService;

            // Only these fields are copied. UserId and IsOverWriteApproved stay unset until
            // UpdateSiteLocation fills them.
            PatrolSiteLocationCheckpoint = new PatrolSiteLocationCheckpoint
            {
                Id = patrolSiteLocationCheckpoint.Id,
                PatrolSiteId = patrolSiteLocationCheckpoint.PatrolSiteId,
                Name = patrolSiteLocationCheckpoint.Name,
                CheckpointMode = patrolSiteLocationCheckpoint.CheckpointMode,
                PatrolNfcDetailId = patrolSiteLocationCheckpoint.PatrolNfcDetailId,
                SerialNumber = patrolSiteLocationCheckpoint.SerialNumber,
                Latitude = patrolSiteLocationCheckpoint.Latitude,
                Longitude = patrolSiteLocationCheckpoint.Longitude,
                MaxDistanceThreshold = patrolSiteLocationCheckpoint.MaxDistanceThreshold,
                IsActive = patrolSiteLocationCheckpoint.IsActive,
                CompanyId = patrolSiteLocationCheckpoint.CompanyId
            };

            CheckpointName = PatrolSiteLocationCheckpoint.Name;
            // A checkpoint with no serial starts with an empty tag id rather than null.
            NfcTagId = PatrolSiteLocationCheckpoint.SerialNumber ?? string.Empty;
            // Holds the serial the checkpoint had when the page opened.
            OriginalNfcSerial = NfcTagId;
            DistanceThreshold = PatrolSiteLocationCheckpoint.MaxDistanceThreshold;

            // Lets the base class put the tag id back to the copy's serial. UpdateSiteLocation
            // overwrites that serial with the current tag on each save attempt that gets past the
            // empty-tag check.
            ResetTagIdEventHandler = ResetTagId;
        }

        public override async Task UpdateSiteLocation()
        {
            try
            {
                IsBusy = true;

                // An empty tag stops the save with an alert, and the finally block still clears
                // IsBusy.
                if (string.IsNullOrEmpty(NfcTagId))
                {
                    await DialogService.ShowFailedDisplayAlertView(Constants.NFC_NOT_FOUND, false);
                    return;
                }

                // The checkpoint moves to the device's last cached GPS position.
                var position = CachedData.Instance.MobilePositionGPS;

                PatrolSiteLocationCheckpoint.Name = CheckpointName;
                PatrolSiteLocationCheckpoint.Latitude = position.Latitude;
                PatrolSiteLocationCheckpoint.Longitude = position.Longitude;
                PatrolSiteLocationCheckpoint.SerialNumber = NfcTagId;
                PatrolSiteLocationCheckpoint.MaxDistanceThreshold = DistanceThreshold;
                PatrolSiteLocationCheckpoint.UserId = UserDefaultsManager.CurrentUserEmployeeId;
                PatrolSiteLocationCheckpoint.CompanyId = UserDefaultsManager.CurrentUserCompanyId;
                // Takes the user's answer to the duplicate-tag warning, so a save made after
                // approval sends the overwrite flag.
                PatrolSiteLocationCheckpoint.IsOverWriteApproved = HasApprovedDetachDuplicateNFCOverride;

                await _patrolSiteCheckpointService.SavePatrolSiteCheckpoint(PatrolSiteLocationCheckpoint);
                // Raised with a null sender and null arguments, so listeners get no data from it.
                SuccessNFCPublishEventHandler?.Invoke(null, null);
            }
            catch (NoInternetException)
            {
                await DialogService.ShowNoInternetExceptionAlertView();
                FailedNFCTagEventHandler?.Invoke(null, null);
            }
            catch (APIVersion2.ApiValidationException e)
            {
                // A duplicate tag returns after the warning, so the user can approve and save
                // again.
                if (e.GetFirstErrorCode() == APIVersion2.ErrorCode.DuplicateNfcDetail)
                {
                    // None of the failure handlers is raised on this path, unlike the other error
                    // paths.
                    await ProvideDuplicateOverrideWarning();
                    return;
                }

                // Any other validation error shows the server's first error message.
                await DialogService.ShowFailedDisplayAlertView(e.GetFirstErrorMessage(), false);
                FailedNFCTagEventHandler?.Invoke(null, null);
            }
            catch (Exception exception)
            {
                await DialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE, false);
                FailedNFCTagEventHandler?.Invoke(null, null);

                // The error is logged only after the awaited alert has finished.
                Crashes.TrackError(exception);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// A changed tag is written first; otherwise the checkpoint is saved straight away.
        /// </summary>
        public override async Task CheckUpdatedDetails()
        {
            // In this case nothing is saved here; the method only raises the start signal.
            if (HasTagIdUpdate)
            {
                StartPublishEventHandler?.Invoke(null, null);
            }
            else
            {
                await UpdateSiteLocation();
            }
        }

        private void ResetTagId(object sender, EventArgs e)
        {
            NfcTagId = PatrolSiteLocationCheckpoint.SerialNumber;
        }
    }
}
