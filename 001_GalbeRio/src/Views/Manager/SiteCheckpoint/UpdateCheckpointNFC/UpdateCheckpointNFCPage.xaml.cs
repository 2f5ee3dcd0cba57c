using System;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models.PatrolSites;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.CustomControls.Control;
using GalbeRio.ViewModels.Checkpoint;
using GalbeRio.Views.Manager.SiteCheckpoint.NFCSetupScan;

namespace GalbeRio.Views.Manager.SiteCheckpoint.UpdateCheckpointNFC
{
    /// <summary>
    /// Edits a site or patrol site NFC checkpoint; a changed tag id is written to the tag before
    /// the checkpoint is saved.
    /// </summary>
    public partial class UpdateCheckpointNFCPage : ContentPage
    {
        public EventHandler SuccessUpdateSiteLocationEventHandlder;

        private readonly IDialogService _dialogService;
        private readonly BaseUpdateCheckpointNfcViewModel _viewModel;
        private readonly NfcSetupEntityType _nfcSetupEntityType;
        private readonly int _checkpointId;

        public UpdateCheckpointNFCPage(SiteLocation siteLocation)
            : this(new UpdateCheckpointNFCViewModel(siteLocation, DependencyService.Get<ISiteLocationService>(), DependencyService.Get<IDialogService>()),
                   NfcSetupEntityType.Site, siteLocation.SiteLocationID)
        {
        }

        public UpdateCheckpointNFCPage(PatrolSiteLocationCheckpoint patrolSiteLocationCheckpoint)
            : this(new UpdatePatrolSiteCheckpointNfcViewModel(patrolSiteLocationCheckpoint, DependencyService.Get<IPatrolSiteCheckpointService>(), DependencyService.Get<IDialogService>()),
                   NfcSetupEntityType.PatrolSite, patrolSiteLocationCheckpoint.Id)
        {
        }

        private UpdateCheckpointNFCPage(BaseUpdateCheckpointNfcViewModel viewModel, NfcSetupEntityType nfcSetupEntityType, int checkpointId)
        {
            _dialogService = DependencyService.Get<IDialogService>();

            InitializeComponent();
            BindingContext = _viewModel = viewModel;
            _nfcSetupEntityType = nfcSetupEntityType;
            _checkpointId = checkpointId;

            _viewModel.StartScanTagEventHandler += StartScanTag;
            _viewModel.StartPublishEventHandler += StartPublish;
            _viewModel.SuccessNFCPublishEventHandler += SuccessNFCPublish;
            _viewModel.FailedNFCTagEventHandler += PopPage;
            _viewModel.CancelPublishTagEventHandler += PopPage;
            _viewModel.CancelEventHandler += PopPage;
        }

        /// <summary>
        /// Every change of the tag id decides again whether the update needs a tag write.
        /// </summary>
        private void NfcTagIdEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            _viewModel.CheckTagIdUpdate();
        }

        /// <summary>
        /// Reads a tag's serial number into the tag id.
        /// </summary>
        private void StartScanTag(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var nfcScanPage = new NFCSetupScanPage(_nfcSetupEntityType);
                nfcScanPage.SerialNumberScannedTagEventHandler += (o, serialNumber) =>
                {
                    _viewModel.NfcTagId = serialNumber;
                };
                await Navigation.PushModalAsync(new CustomNavigationPage(nfcScanPage));
            });
        }

        /// <summary>
        /// Writes the checkpoint to the tag with the new id, then saves the checkpoint.
        /// </summary>
        private void StartPublish(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var nfcScanPage = new NFCSetupScanPage(_checkpointId, _viewModel.NfcTagId, _nfcSetupEntityType);

                // Another tag than the one entered asks whether to take the scanned one instead.
                nfcScanPage.InvalidNewScannedTagEventHandler += async (o, serialNumber) =>
                {
                    await _viewModel.ProvideOverrideWarningForApprovedDifferentNFCSerial(serialNumber);
                };

                nfcScanPage.SuccessPublishTagEventHandler += async (o, eventArgs) =>
                {
                    await _viewModel.UpdateSiteLocation();
                };

                await Navigation.PushModalAsync(new CustomNavigationPage(nfcScanPage));
            });
        }

        /// <summary>
        /// Refreshes the list first, so it is current when the alert is dismissed and the page
        /// closes.
        /// </summary>
        private void SuccessNFCPublish(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                SuccessUpdateSiteLocationEventHandlder?.Invoke(null, null);
                await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_SUCCESS_TITLE,
                    Constants.NFC_UPDATE_CHECKPOINT_SUCCESS, Constants.ALERTVIEW_OK, false);

                await Navigation.PopModalAsync();
            });
        }

        private void PopPage(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopModalAsync();
            });
        }
    }
}
