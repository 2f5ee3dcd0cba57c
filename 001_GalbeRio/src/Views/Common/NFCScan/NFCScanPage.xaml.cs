/*
 * Runs the NFC scan screen and dismisses it from the modal stack. The constructor picks a view
 * model by scan type, binds it, and subscribes to its success, iOS-cancel and failure events.
 * Success plays a short animation before popping the page. Failure, cancellation and the close
 * button pop it at once. Both exit paths stop the scan and unsubscribe the view model's callbacks
 * before leaving, and all of that work is dispatched to the main thread.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.CustomViews;
using GalbeRio.ViewModels.Nfc;

namespace GalbeRio.Views.Common.NFCScan
{
    public partial class NFCScanPage : BaseContentPage
    {

        /// <summary>
        /// Typed as the base view model so that the event wiring and teardown below work with
        /// either concrete view model.
        /// </summary>
        private readonly BaseNfcScanViewModel _viewModel;

        public NFCScanPage(NfcScanType nfcScanType)
        {
            InitializeComponent();

            var dialogService = DependencyService.Get<IDialogService>();

            // Every scan type other than Site falls through to the patrol flow.
            if (nfcScanType == NfcScanType.Site)
            {
                var viewModel = new NFCScanViewModel(DependencyService.Get<INFCService>(), dialogService);
                BindingContext = _viewModel = viewModel;
            }
            else
            {
                var viewModel = new PatrolSiteNfcScanViewModel(DependencyService.Get<IPatrolSiteCheckpointService>(), dialogService);
                BindingContext = _viewModel = viewModel;
                Title = "Scan Patrol NFC";
            }
            
            _viewModel.PopNFCPageHandler += PopNFCPage;
            _viewModel.OnIOSReadingSessionCancelledHandler += IOSReadingCancelled;
            _viewModel.FailedNFCTagEventHandler += FailedNFCTag;
        }
        
        private void FailedNFCTag(object sender, EventArgs eventArgs)
        {
            ClosePage();
        }
        
        private void PopNFCPage(object sender, EventArgs e)
        {
            // Dispatches to the main thread so the visibility change, the animation flag and
            // PopModalAsync run on the UI thread, whichever thread raised the event.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Stopping first keeps a later tag read from raising more events while the success
                // animation plays.
                _viewModel.StopNFCScanAndUnSubscribeCallbacks();
                
                HoldNearbyView.IsVisible = false;
                _viewModel.IsSuccessAnimating = true;

                await Task.Delay(GalbeRio.Common.Constants.DEFAULT_SUCCESS_ANIMATION_DURATION);
                
                // Another exit path may already have closed the page during the delay, so the pop
                // is skipped when the modal stack is empty.
                if (!Navigation.ModalStack.Any())
                    return;
                
                await Navigation.PopModalAsync();
            });
        }
        
        private void IOSReadingCancelled(object sender, EventArgs e)
        {
            ClosePage();
        }

        private void CloseButtonHandleTapped(object sender, EventArgs e)
        {
            ClosePage();
        }

        
        /// <summary>
        /// Shared exit for failure, iOS cancellation and the close button; unlike PopNFCPage it
        /// shows no success animation.
        /// </summary>
        private void ClosePage()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                _viewModel.StopNFCScanAndUnSubscribeCallbacks();
                if (!Navigation.ModalStack.Any())
                    return;
                await Navigation.PopModalAsync();
            });
        }

    }
}
