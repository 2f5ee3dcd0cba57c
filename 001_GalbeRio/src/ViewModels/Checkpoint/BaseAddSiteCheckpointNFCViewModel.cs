/*
 * Base for view models that add an NFC checkpoint. It holds the entered name, tag serial and
 * distance threshold, checks the inputs, and passes the save to the subclass's AddSiteLocation.
 * Pages take part through public EventHandler fields: the scan command raises
 * StartScanTagEventHandler, the cancel command raises CancelEventHandler, and subclasses raise the
 * publish, success and failure events. When a save is rejected as a duplicate tag,
 * ProvideDuplicateOverrideWarning asks the user and, on acceptance, sets the override flag and
 * runs the save command again.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using Xamarin.Essentials;

namespace GalbeRio.ViewModels.Checkpoint
{
    public abstract class BaseAddSiteCheckpointNFCViewModel : BaseViewModel
    {
        protected readonly IDialogService _dialogService;

        public EventHandler CancelPublishTagEventHandler;

        public EventHandler SuccessNfcPublish;

        public EventHandler StartScanTagEventHandler;

        public EventHandler CancelEventHandler;

        /// <summary>
        /// Raised by subclasses after a save, with the new checkpoint's id as the argument.
        /// </summary>
        public EventHandler<int> StartPublishEventHandler;

        public EventHandler FailedNfcTagEventHandler;

        /// <summary>
        /// Null until a subclass stores the NFC detail id returned by a successful save.
        /// </summary>
        public int? NfcDetailId { get; set; }

        private string _checkpointName = String.Empty;

        public string CheckpointName
        {
            get => _checkpointName;
            set
            {
                _checkpointName = value;
                OnPropertyChanged("CheckpointName");
            }
        }

        private string _nFCTagID = String.Empty;

        public string NFCTagID
        {
            get => _nFCTagID;
            set 
            { 
                _nFCTagID = value;
                OnPropertyChanged("NFCTagID");
            }
        }

        private int? _distanceThreshold = null;

        public int? DistanceThreshold
        {
            get => _distanceThreshold;
            set 
            { 
                _distanceThreshold = value;
                OnPropertyChanged("DistanceThreshold");
            }
        }

        /// <summary>
        /// Sent with each save as the user's approval to detach duplicate tags; it is set only when
        /// the duplicate warning is accepted.
        /// </summary>
        public bool HasApprovedDetachDuplicateNfcOverride = false;

        public BaseAddSiteCheckpointNFCViewModel(IDialogService dialogService)
        {
            _dialogService = dialogService;
        }

        protected async Task ProvideDuplicateOverrideWarning()
        {
            var overRideNfc = await _dialogService.ShowDisplayAlertView(
                Constants.ALERTVIEW_WARNING_TITLE,
                $"NFC Tag ID has a duplicate. Would you like to add the new Site Checkpoint and detach the other duplicates?",
                "Detach Duplicate",
                Constants.ACTIONSHEETVIEW_CANCEL);

            if (overRideNfc)
            {
                // The failed save is still inside its try block with IsBusy set. IsBusy is cleared
                // here so the repeated AddSiteLocation gets past its busy guard.
                IsBusy = false;
                HasApprovedDetachDuplicateNfcOverride = true;
                SaveNFCTagCommand.Execute(null);

                return;
            }

            // Declining leaves the flag false and tells the page the publish was cancelled.
            CancelPublishTagEventHandler?.Invoke(null, null);
        }

        /// <summary>
        /// A new Command is built on each read. IsNullOrWhiteSpace treats a name or tag id made
        /// only of spaces as missing.
        /// </summary>
        public ICommand SaveNFCTagCommand => new Command(async () =>
        {
            if (string.IsNullOrWhiteSpace(CheckpointName))
            {
                await _dialogService.ShowFailedDisplayAlertView("Provide Checkpoint Name.");

                return;
            }

            if (string.IsNullOrWhiteSpace(NFCTagID))
            {
                await _dialogService.ShowFailedDisplayAlertView("Provide NFC Tag Id.");

                return;
            }

            // The save is started without waiting for it; the subclass shows its own alerts and
            // raises the result events.
            this.AddSiteLocation();
        });

        public ICommand GetSerialNumberCommand => new Command(async () =>
        {
            this.StartScanTagEventHandler?.Invoke(null, null);
        });

        public ICommand CancelCommand => new Command((item) =>
        {
            this.CancelEventHandler?.Invoke(null, null);
        });

        public abstract Task AddSiteLocation();

        public abstract Task UpdateIsTaggedNfc();
    }
}
