/*
 * Lifts FloatingCardView frames above nearby content on Android by giving the AppCompat frame an
 * elevation of 30, which makes the system draw a drop shadow.
 */
using Android.Content;
using Xamarin.Forms.Platform.Android.AppCompat;
using GalbeRio.Droid.CustomRenderer;
using GalbeRio.CustomViews;
using Android.Graphics.Drawables;
using Android.Graphics;
using Xamarin.Forms.Platform.Android;
using Android.OS;
using AndroidX.CardView.Widget;
using Xamarin.Forms;

[assembly: Xamarin.Forms.ExportRenderer(typeof(GalbeRio.CustomViews.FloatingCardView), typeof(FloatingCardViewRenderer))]
namespace GalbeRio.Droid.CustomRenderer
{
    public class FloatingCardViewRenderer : Xamarin.Forms.Platform.Android.AppCompat.FrameRenderer
    {
        public FloatingCardViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);

            // Other frame types, and a detach with a null NewElement, keep the base renderer's
            // values.
            if (!(e.NewElement is FloatingCardView))
                return;

            // Z is elevation plus translation Z, so with an elevation of 30 and a translation of
            // 0, the SetZ call lands on the same 30.
            Elevation = 30F;
            TranslationZ = 0;
            this.SetZ(30F);
        }

    }
}
