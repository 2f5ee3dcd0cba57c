/*
 * Captures a drawn signature as PNG bytes and passes them to a handler supplied by the caller when
 * the action button is pressed. The caption string passed in becomes the page's binding context.
 */
using System;
using GalbeRio.CustomViews;
using Xamarin.Forms;
using GalbeRio.Helpers;
using SignaturePad.Forms;
using System.Threading.Tasks;

namespace GalbeRio.Views.Common.MobileTimeClock.TimeClockSignature
{
    public partial class AddSignaturePage : BaseContentPage
    {
        readonly EventHandler<byte[]> _signatureImageDone;

        public Color ActionButtonBackgroundColor => App.BlueGreenBgColor;

        public AddSignaturePage(string ActionButtonString, EventHandler<byte[]> signatureImageDone)
        {
            InitializeComponent();
            BindingContext = ActionButtonString;

            _signatureImageDone = signatureImageDone;
        }

        /// <summary>
        /// Returns null when the pad yields no stream; otherwise it reads the whole stream into a
        /// byte array.
        /// </summary>
        async Task<byte[]> GetByte64()
        {
            using (var stream = await signaturePad.GetImageStreamAsync(SignatureImageFormat.Png, ImageConverter.StandardImageSettings()))
            {
                if (stream == null)
                    return null;

                return await ImageConverter.ReadFully(stream);
            }
        }
            

        /// <summary>
        /// Returns early on null bytes, so the handler is only called with an image. The sender it
        /// passes is null.
        /// </summary>
        async void ClockInButtonHandler(object sender, EventArgs e)
        {
            var imagebyte = await GetByte64();
            if (imagebyte == null)
                return;
            _signatureImageDone?.Invoke(null, imagebyte);
        }
    }
}
