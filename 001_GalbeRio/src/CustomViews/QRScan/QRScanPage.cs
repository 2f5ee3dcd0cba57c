/*
 * Builds a scanner page over one of two view models, chosen by page type, and wires the two
 * together both ways. The scanner's result goes to the view model's ValidateScannedText. The view
 * model answers through FailedScanHandler, which turns analysing back on, or through
 * SuccessScanHandler. On success the page stops the camera, shows the success label for
 * Constants.DEFAULT_SUCCESS_ANIMATION_DURATION and then pops the modal. The comment popup and the
 * success label sit over the camera and show or hide by binding to IsCommentPopUpVisible and
 * IsSuccessAnimating.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.ViewModels.QrScan;

namespace GalbeRio.CustomViews.QRScan
{
    /// <summary>
    /// Camera page that reads a checkpoint QR code of a site or of a patrol site, asks for a note
    /// and logs the checkpoint. It is shown modally and closes itself after a saved scan.
    /// </summary>
    public class QRScanPage : BaseContentPage
    {
        readonly BaseQrScanViewModel _viewModel;
        readonly ZXingScannerView _scannerView;

        public QRScanPage(QrScanPageType qrScanPageType)
        {
            var dialogService = DependencyService.Get<IDialogService>();

            // Any type other than Site gets the patrol site view model.
            if (qrScanPageType == QrScanPageType.Site)
            {
                _viewModel = new SiteQrScanViewModel(DependencyService.Get<ITimeClockService>(), dialogService);
                Title = Constants.SCAN_QR;
            }
            else
            {
                _viewModel = new PatrolSiteQrScanViewModel(DependencyService.Get<IPatrolSiteCheckpointService>(), dialogService);
                Title = "Scan Patrol QR";
            }
            // The child views added below inherit this binding context, so their bindings resolve
            // against the chosen view model.
            BindingContext = _viewModel;

            // IsScanning runs the camera, and IsAnalyzing decides whether frames are decoded;
            // OnScanResult turns IsAnalyzing off and FailedScan turns it back on.
            _scannerView = new ZXingScannerView
            {
                IsScanning = true,
                IsAnalyzing = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            _scannerView.OnScanResult += OnScanResult;

            // Later Grid children draw over earlier ones, so while visible the popup and the
            // success label cover the camera view.
            Content = new Grid
            {
                Children =
                {
                    _scannerView,
                    ProvideCommentPopUpView(),
                    ProvideSuccessView()
                }
            };

            ToolbarItems.Add(new ToolbarItem("Close", null, ClosePage));

            _viewModel.SuccessScanHandler += SuccessScan;
            _viewModel.FailedScanHandler += FailedScan;
        }

        /// <summary>
        /// Analysing stops while a code is handled, so one code is read once.
        /// </summary>
        void OnScanResult(ZXing.Result result)
        {
            // The check and the clear of IsAnalyzing both run on the main thread before the first
            // await. A second result queued behind the first therefore sees false and is dropped.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!_scannerView.IsAnalyzing)
                {
                    return;
                }

                _scannerView.IsAnalyzing = false;
                await _viewModel.ValidateScannedText(result?.Text);
            });
        }

        void FailedScan(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Only a failure turns analysing back on. After any other outcome it stays off, so
                // no further code is read while the note is being entered.
                _scannerView.IsAnalyzing = true;
            });
        }

        void SuccessScan(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The camera stops before the delay, so nothing more is read while the success
                // label shows.
                _scannerView.IsScanning = false;
                _viewModel.IsSuccessAnimating = true;

                await Task.Delay(Constants.DEFAULT_SUCCESS_ANIMATION_DURATION);

                // The page may already have been closed during the delay.
                if (!Navigation.ModalStack.Any())
                    return;

                await Navigation.PopModalAsync();
            });
        }

        void ClosePage()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                _scannerView.IsScanning = false;
                // The scanner is stopped before the pop, whether or not a check is still under
                // way.
                await Navigation.PopModalAsync();
            });
        }

        /// <summary>
        /// The note asked for after a valid code; Save logs the checkpoint with it.
        /// </summary>
        View ProvideCommentPopUpView()
        {
            var noteField = new Editor { HeightRequest = 100 };
            // Editor text binds two-way by default, so typed text reaches Notes before
            // SaveCheckpointCommand runs.
            noteField.SetBinding(Editor.TextProperty, nameof(BaseQrScanViewModel.Notes));

            var saveButton = new Button { Text = Constants.SAVE_BUTTON_TITLE };
            saveButton.SetBinding(Button.CommandProperty, nameof(BaseQrScanViewModel.SaveCheckpointCommand));

            var commentPopUpView = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = 20,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new Label { Text = Constants.ALERTVIEW_QRCODE_SUCCESS_SCAN_TITLE },
                    new Label { Text = Constants.ALERTVIEW_QRCODE_ADDCOMMENT_MESSAGE },
                    noteField,
                    saveButton
                }
            };
            // IsVisibleProperty here is the VisualElement field this page inherits, and it applies
            // to any view.
            commentPopUpView.SetBinding(IsVisibleProperty, nameof(BaseQrScanViewModel.IsCommentPopUpVisible));

            return commentPopUpView;
        }

        View ProvideSuccessView()
        {
            var successView = new Label
            {
                Text = Constants.ALERTVIEW_QRCODE_SUCCESS_SAVE_TITLE,
                BackgroundColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };
            successView.SetBinding(IsVisibleProperty, nameof(BaseQrScanViewModel.IsSuccessAnimating));

            return successView;
        }
    }
}
