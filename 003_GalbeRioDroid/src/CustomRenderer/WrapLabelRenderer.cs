/*
 * Registered for every Forms Label, this subscribes a LayoutChange handler that sets end-of-line
 * ellipsis on the native TextView after each layout change. Each OnElementChanged call with a
 * control adds another such handler.
 */
using Android.Text;
using GalbeRio.Droid.CustomRenderer;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Label), typeof(WrapLabelRenderer))]
namespace GalbeRio.Droid.CustomRenderer
{
    public class WrapLabelRenderer : LabelRenderer
    {

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Label> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                this.Control.LayoutChange += (s, args) =>
                {
                    this.Control.Ellipsize = TextUtils.TruncateAt.End;
                };
            }
        }
    }
}
