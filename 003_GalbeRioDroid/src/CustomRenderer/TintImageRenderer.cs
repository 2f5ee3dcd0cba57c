/*
 * Tints an image with the element's TintColor using SrcIn mode, so opaque pixels take the tint
 * colour and transparent pixels stay transparent.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System.ComponentModel;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using GalbeRio.CustomControls.Control;

[assembly: ExportRenderer(typeof(TintImage), typeof(GalbeRio.Droid.CustomRenderer.TintImageRenderer))]

namespace GalbeRio.Droid.CustomRenderer
{
    public class TintImageRenderer : ImageRenderer
    {
        public TintImageRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// The filter is rebuilt on every property change, not only TintColor. The direct cast
        /// throws if the element is not a TintImage.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null)
            {
                var filter = new PorterDuffColorFilter(((TintImage)Element).TintColor.ToAndroid(), PorterDuff.Mode.SrcIn);
                Control.SetColorFilter(filter);
            }
        }
    }
}
