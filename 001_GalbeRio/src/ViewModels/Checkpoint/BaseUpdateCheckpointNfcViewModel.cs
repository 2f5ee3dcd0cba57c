/*
 * Base for view models that edit an existing NFC checkpoint. It holds the editable name, tag id
 * and distance threshold, compares the tag id with the serial the checkpoint was set up with, and
 * keeps the override flags that later requests carry. ScanNFCTagCommand runs the subclass's
 * CheckUpdatedDetails. Each of the three warning dialogs, when accepted, sets its flag or the tag
 * values and runs that command again; when declined, it raises CancelPublishTagEventHandler. The
 * page takes part through public EventHandler fields, which the commands and warnings raise with
 * null arguments.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using Xamarin.Essentials;

namespace GalbeRio.ViewModels.Checkpoint
{
    public abstract class BaseUpdateCheckpointNfcViewModel : BaseViewModel
    {
        protected readonly IDialogService DialogService;

        public EventHandler FailedNFCTagEventHandler;

        public EventHandler CancelPublishTagEventHandler;

        public EventHandler SuccessNFCPublishEventHandler;

        public EventHandler StartPublishEventHandler;

        public EventHandler CancelEventHandler;

        public EventHandler ResetTagIdEventHandler;

        public EventHandler StartScanTagEventHandler;

        /// <summary>
        /// CheckTagIdUpdate sets this together with HasTagIdUpdate, so the reset option shows only
        /// while the tag id differs from the original.
        /// </summary>
        private bool _isResetVisible = false;

        public bool IsResetVisible
        {
            get => _isResetVisible;
            set
            {
                _isResetVisible = value;
                OnPropertyChanged(nameof(IsResetVisible));
            }
        }

        private string _checkpointName = string.Empty;

        public string CheckpointName
        {
            get => _checkpointName;
            set
            {
                _checkpointName = value;
                OnPropertyChanged(nameof(CheckpointName));
            }
        }

        private string _nfcTagId = string.Empty;

        public string NfcTagId
        {
            get => _nfcTagId;
            set
            {
                _nfcTagId = value;
                OnPropertyChanged(nameof(NfcTagId));
            }
        }

        private int? _distanceThreshold = null;

        public int? DistanceThreshold
        {
            get => _distanceThreshold;
            set 
            { 
                _distanceThreshold = value;
                OnPropertyChanged(nameof(DistanceThreshold));
            }
        }

        /// <summary>
        /// Set only when the user agrees to continue with a tag that differs from the approved one.
        /// </summary>
        public string NewScannedNFCSerialNumber = string.Empty;

        private bool _hasTagIdUpdate = false;

        /// <summary>
        /// UpdateButtonLabel is derived from this flag, so its change notification is raised here
        /// as well.
        /// </summary>
        public bool HasTagIdUpdate
        {
            get => _hasTagIdUpdate;
            set
            {
                _hasTagIdUpdate = value;
                OnPropertyChanged(nameof(HasTagIdUpdate));
                OnPropertyChanged(nameof(UpdateButtonLabel));
            }
        }

        /// <summary>
        /// For example, a changed tag id gives "Scan NFC Tag to update" and an unchanged one gives
        /// "Update Checkpoint".
        /// </summary>
        public string UpdateButtonLabel => HasTagIdUpdate ? "Scan NFC Tag to update" : "Update Checkpoint";

        /// <summary>
        /// The baseline for CheckTagIdUpdate; it stays empty unless a subclass sets it.
        /// </summary>
        public string OriginalNfcSerial = string.Empty;

        public BaseUpdateCheckpointNfcViewModel(IDialogService dialogService)
        {
            DialogService = dialogService;
        }

        /// <summary>
        /// string.Equals compares ordinally, so case matters. With an original of "AB12", the value
        /// "ab12" counts as an update and "AB12" does not. NfcTagId must not be null here.
        /// </summary>
        public void CheckTagIdUpdate()
        {
            var isTagIdUpdate = !NfcTagId.Equals(OriginalNfcSerial);

            HasTagIdUpdate = isTagIdUpdate;

            IsResetVisible = isTagIdUpdate;
        }

        /// <summary>
        /// Accepting copies the scanned serial into both NfcTagId and NewScannedNFCSerialNumber
        /// before the check runs again. Declining leaves NfcTagId unchanged.
        /// </summary>
        public async Task ProvideOverrideWarningForApprovedDifferentNFCSerial(string serialNumber)
        {
            var overRideNfc = await DialogService.ShowDisplayAlertView(
                Constants.ALERTVIEW_WARNING_TITLE,
                "Scanned NFC Tag is not same as the previously approved NFC Tag. Would you like to proceed?",
                Constants.ALERTVIEW_PROCEED,
                Constants.ACTIONSHEETVIEW_CANCEL);

            if(overRideNfc == true)
            {
                NfcTagId = serialNumber;
                NewScannedNFCSerialNumber = serialNumber;
                ScanNFCTagCommand.Execute(null);

                return;
            }

            this.CancelPublishTagEventHandler?.Invoke(null, null);
        }

        /// <summary>
        /// A new Command is built on each read. The warning methods execute it to run the check
        /// again after an approval.
        /// </summary>
        public ICommand ScanNFCTagCommand => new Command(async () =>
        {
            await CheckUpdatedDetails();
        });

        public ICommand CancelCommand => new Command(() =>
        {
            this.CancelEventHandler?.Invoke(null, null);
        });

        public ICommand GetSerialNumberCommand => new Command(async () =>
        {
            this.StartScanTagEventHandler?.Invoke(null, null);
        });

        public ICommand ResetTagIDCommand => new Command(() =>
        {
            this.ResetTagIdEventHandler?.Invoke(null, null);
        });

        /// <summary>
        /// Accepting only sets HasApprovedNFCOverride and repeats the check; the tag id is left as
        /// it is.
        /// </summary>
        public async Task ProvideOverrideWarning()
        {
            var overRideNfc = await DialogService.ShowDisplayAlertView(
                Constants.ALERTVIEW_WARNING_TITLE,
                "Scanned NFC Tag Id is different from current Checkpoint Setup Serial Number. Scan again to overwrite existing Set Up.",
                "Overwrite NFC Tag",
                Constants.ACTIONSHEETVIEW_CANCEL);

            if (overRideNfc)
            {
                HasApprovedNFCOverride = true;
                ScanNFCTagCommand.Execute(null);
            }

            else
            {

                this.CancelPublishTagEventHandler?.Invoke(null, null);
            }
        }

        /// <summary>
        /// Accepting sets HasApprovedDetachDuplicateNFCOverride and repeats the check through
        /// ScanNFCTagCommand.
        /// </summary>
        protected async Task ProvideDuplicateOverrideWarning()
        {
            var overRideNfc = await DialogService.ShowDisplayAlertView(
                Constants.ALERTVIEW_WARNING_TITLE,
                $"NFC Tag ID has a duplicate. Would you like to update existing Site Checkpoint and detach the other duplicates?",
                "Detach Duplicate",
                Constants.ACTIONSHEETVIEW_CANCEL);

            if (overRideNfc)
            {
                HasApprovedDetachDuplicateNFCOverride = true;
                ScanNFCTagCommand.Execute(null);

                return;
            }

            CancelPublishTagEventHandler?.Invoke(null, null);
        }

        /// <summary>
        /// Both flags start false and are set only by the accepted warnings above.
        /// </summary>
        public bool HasApprovedNFCOverride = false;

        public bool HasApprovedDetachDuplicateNFCOverride = false;

        public abstract Task UpdateSiteLocation();

        /// <summary>
        /// Run by ScanNFCTagCommand, including each repeat after an accepted warning.
        /// </summary>
        public abstract Task CheckUpdatedDetails();
    }
}
