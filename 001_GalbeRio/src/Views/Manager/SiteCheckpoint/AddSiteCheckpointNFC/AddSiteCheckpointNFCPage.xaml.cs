/*
 * Adds a checkpoint and tags it with an NFC tag, for either a site or a patrol site. The
 * constructor picks one of two view models based on which id is non-null, binds it, and records
 * the matching entity type for the scan pages. Events from the view model drive navigation: scan
 * and publish requests push a modal NFC scan page, while success, failure and cancel pop a modal
 * page. Outcomes where the checkpoint is treated as saved raise
 * SuccessAddSiteLocationEventHandlder so a subscriber can refresh its list. Each handler does its
 * work through Device.BeginInvokeOnMainThread.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.CustomControls.Control;
using GalbeRio.ViewModels.Checkpoint;
using GalbeRio.Views.Manager.SiteCheckpoint.NFCSetupScan;
using GalbeRio.Client.Interfaces;

namespace GalbeRio.Views.Manager.SiteCheckpoint.AddSiteCheckpointNFC
{
    public partial class AddSiteCheckpointNFCPage : ContentPage
    {
        /// <summary>
        /// Raised with null sender and args whenever the checkpoint counts as added, even when no
        /// tag was written.
        /// </summary>
        public EventHandler SuccessAddSiteLocationEventHandlder;
        private readonly IDialogService _dialogService;
        /// <summary>
        /// Stays null when both ids are null; then no view model events are subscribed and
        /// BindingContext is not set here.
        /// </summary>
        private readonly BaseAddSiteCheckpointNFCViewModel _viewModel;
        private readonly NfcSetupEntityType _nfcSetupEntityType;
        /// <summary>
        /// siteId wins: if both ids are given, only the site view model is built.
        /// </summary>
        public AddSiteCheckpointNFCPage(int? siteId,int? patrolSiteId)
        {
            _dialogService = DependencyService.Get<IDialogService>();

            InitializeComponent();
            if (siteId != null)
            {
                var viewModel =
                new AddSiteCheckpointNFCViewModel(siteId.Value, DependencyService.Get<ISiteLocationService>(),
                    DependencyService.Get<INFCService>(),_dialogService);
                _viewModel = viewModel;
                BindingContext = viewModel;
                _nfcSetupEntityType = NfcSetupEntityType.Site;

            }
            else if (patrolSiteId != null)
            {
                var patrolSiteChckpntSvc = DependencyService.Get<IPatrolSiteCheckpointService>();
                var viewModel = new AddPatrolSiteCheckpointNfcViewModel(
                    patrolSiteId.Value, patrolSiteChckpntSvc,_dialogService);
                _viewModel = viewModel;
                BindingContext = viewModel;
                _nfcSetupEntityType = NfcSetupEntityType.PatrolSite;
            }

            // Without this guard, passing two null ids would throw on the first subscription.
            if (_viewModel != null)
            {
                _viewModel.CancelPublishTagEventHandler += PopNFCPage;
                _viewModel.SuccessNfcPublish += SuccessNFCPublish;
                _viewModel.FailedNfcTagEventHandler += FailedNFCPublish;
                _viewModel.StartScanTagEventHandler += StartScanTag;
                _viewModel.StartPublishEventHandler += StartPublish;
                _viewModel.CancelEventHandler += CancelAdd;
            }
        }

        private void CancelAdd(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // A non-null, nonzero NfcDetailId is taken to mean the checkpoint was saved, so
                // the subscriber is told before the page closes even though no tag was published.
                if (_viewModel.NfcDetailId != null)
                {
                    if (_viewModel.NfcDetailId.Value != 0)
                    {
                        //we want to trigger update on the list as the checkpoint is added. 
                        //The user may want to come back to this Add SiteCheckpoint and publish the NFC tag again later on.
                        SuccessAddSiteLocationEventHandlder?.Invoke(null,null);

                        await _dialogService.ShowFailedDisplayAlertView($"Succesfully added Site Checkpoint but not yet tagged with the NFC. Please update Checkpoint {_viewModel.CheckpointName}", false);
                    }
                }

                // For the site view model, a SiteLocation whose NFCDetail.ID is nonzero also
                // counts as an added checkpoint.
                if (_viewModel is AddSiteCheckpointNFCViewModel siteCheckpointNFCViewModel)
                    if (siteCheckpointNFCViewModel.SiteLocation != null)
                        if (siteCheckpointNFCViewModel.SiteLocation.NFCDetail.ID != 0)
                        {
                            //we want to trigger update on the list as the checkpoint is added. 
                            //The user may want to come back to this Add SiteCheckpoint and publish the NFC tag again later on.
                            SuccessAddSiteLocationEventHandlder?.Invoke(null,null);

                            await _dialogService.ShowFailedDisplayAlertView($"Succesfully added Site Checkpoint but not yet tagged with the NFC. Please update Checkpoint {_viewModel.CheckpointName}", false);
                        }
                

                // Reached on every cancel path, after any alert has been awaited.
                await Navigation.PopModalAsync();
            });
        }

        /// <summary>
        /// siteLocationId comes from the view model's event and is passed to the scan page together
        /// with the current NFCTagID.
        /// </summary>
        private void StartPublish(object sender, int siteLocationId)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var nfcScanPage =
                       new NFCSetupScanPage(siteLocationId,_viewModel.NFCTagID,_nfcSetupEntityType);
                // A scanned serial number replaces the view model's NFCTagID.
                nfcScanPage.SerialNumberScannedTagEventHandler += (o, serialNumber) =>
                {
                    _viewModel.NFCTagID = serialNumber;
                };

                // When the scanned tag does not match, the checkpoint is still reported as added,
                // and a modal page is popped after the alert.
                nfcScanPage.InvalidNewScannedTagEventHandler += async (o, serialNumber) =>
                {

                    SuccessAddSiteLocationEventHandlder?.Invoke(null, null);

                    await _dialogService.ShowFailedDisplayAlertView($"Succesfully added Site Checkpoint but failed to write NFC Tag, the added Tag Id is not matched with the Scanned NFC Tag. Please update Checkpoint {_viewModel.CheckpointName}", false);

                    await Navigation.PopModalAsync();
                };

                // A successful write only updates the view model through UpdateIsTaggedNfc;
                // nothing is popped here.
                nfcScanPage.SuccessPublishTagEventHandler += async (o, eventArgs) =>
                {
                    await _viewModel.UpdateIsTaggedNfc();
                };

                await Navigation.PushModalAsync(
                    new CustomNavigationPage(nfcScanPage));
            });
        }

        /// <summary>
        /// Scan-only variant: no checkpoint id is passed, and the serial number is the only value
        /// copied back.
        /// </summary>
        private void StartScanTag(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var nfcScanPage =
                       new NFCSetupScanPage(_nfcSetupEntityType);
                nfcScanPage.SerialNumberScannedTagEventHandler += (o, serialNumber) =>
                {
                    _viewModel.NFCTagID = serialNumber;
                };
                await Navigation.PushModalAsync(new CustomNavigationPage(nfcScanPage));
            });
        }

        /// <summary>
        /// Failure pops a modal page without raising SuccessAddSiteLocationEventHandlder.
        /// </summary>
        private void FailedNFCPublish(object sender, EventArgs eventArgs)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopModalAsync();
            });
        }



        /// <summary>
        /// Full success notifies the subscriber, awaits the success alert, then pops a modal page.
        /// </summary>
        private void SuccessNFCPublish(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                SuccessAddSiteLocationEventHandlder?.Invoke(null,null);
                await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_SUCCESS_TITLE
                    , "Site Checkpoint successfully added.", Constants.ALERTVIEW_OK, false);

                await Navigation.PopModalAsync();
            });

        }

        /// <summary>
        /// Handles the view model's cancel-publish event by popping without notifying the
        /// subscriber.
        /// </summary>
        private void PopNFCPage(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopModalAsync();
            });
        }
    }
}
