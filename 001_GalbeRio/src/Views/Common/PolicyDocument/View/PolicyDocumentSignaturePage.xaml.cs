/*
 * Captures a handwritten signature on a modal page. After each completed stroke, or a tap on the
 * clear label, the pad is rendered to bytes on a background task and kept in SignatureByteArray.
 * The confirm handler passes those bytes to SuccessSignatureHandler and closes the modal, or shows
 * an alert if none were captured. The cancel toolbar item closes the modal without raising the
 * handler.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Common.DependencyService;
using GalbeRio.CustomControls.Control;
using GalbeRio.CustomViews;
using GalbeRio.UtilityClass;

namespace GalbeRio.Views.Common.PolicyDocument.View
{
    public partial class PolicyDocumentSignaturePage : BaseContentPage
    {
        IDialogService _dialogService = DependencyService.Get<IDialogService>();
        public EventHandler<byte[]> SuccessSignatureHandler;

        public byte[] SignatureByteArray;

        public PolicyDocumentSignaturePage()
        {
            InitializeComponent();
            ProvideSignaturePageHandler();
            ProvideCancelButton();
        }

        void ProvideSignaturePageHandler() {
            signaturePad.SignaturePadCanvas.StrokeCompleted += (sender, e) => OnStrokeDone();

            // Tapping the clear label also recomputes the stored bytes from the pad.
            signaturePad.ClearLabel.GestureRecognizers.Add(new TapGestureRecognizer {
			    Command = new Command(() => OnStrokeDone()),
		    });
        }

        void OnStrokeDone() {
            // The task is not awaited, so the field changes only when SignatureStream finishes;
            // until then it keeps its earlier value, or null before any stroke.
            Task.Run(async () => {
                 SignatureByteArray = await SignaturePadUtility.SignatureStream(signaturePad);
            });
        }

        void CustomButton_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Null means no capture has finished yet. Subscribers get the bytes before the
                // modal closes.
                if (SignatureByteArray != null)
                {
                    SuccessSignatureHandler?.Invoke(null,SignatureByteArray);
                    await Navigation.PopModalAsync();
                }
                else
                {
                    await _dialogService.ShowDisplayAlertView(GalbeRio.Common.Constants.ALERTVIEW_FAILED_TITLE
                                                              , "Please Provide your Signature."
                                                              , GalbeRio.Common.Constants.ALERTVIEW_OK,false);
                }

            });
        }

        void ProvideCancelButton()
        {
            // Cancelling skips SuccessSignatureHandler, so the item page's view model is never
            // asked to acknowledge.
            ToolbarItems.Add(new ToolbarItem(GalbeRio.Common.Constants.ACTIONSHEETVIEW_CANCEL, null, async () =>
            {
                await Navigation.PopModalAsync();
            }));
        }
    }
}
