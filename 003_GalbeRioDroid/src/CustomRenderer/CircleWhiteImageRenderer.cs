/*
 * Renders CircleWhiteImage as a normal Forms image whose native view gets the whiteDrawble
 * resource as its background each time an element is attached; AutoPackage is turned off in the
 * constructor before any element arrives.
 */
using Android.Content;
using Xamarin.Forms.Platform.Android;
using GalbeRio.Droid.CustomRenderer;

[assembly: Xamarin.Forms.ExportRenderer(typeof(GalbeRio.CustomControls.CircleWhiteImage), typeof(CircleWhiteImageRenderer))]
namespace GalbeRio.Droid.CustomRenderer
{
    public class CircleWhiteImageRenderer : ImageRenderer
    {
        public CircleWhiteImageRenderer(Context context) : base(context)
        {
            this.AutoPackage = false;
        }

        protected override void OnElementChanged(global::Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Image> e)
        {
            base.OnElementChanged(e);
            Control.SetBackgroundResource(Resource.Drawable.whiteDrawble);
        }
    }
}
