/*
 * Renders CustomFrame on Android with a separate radius for each corner, applied to the frame's
 * GradientDrawable background. The radii are set when a new element arrives and updated again when
 * a matching property changes.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using XamarinAndroid = Xamarin.Forms.Platform.Android.AppCompat;
using GalbeRio.CustomControls.Control;
using System.ComponentModel;

[assembly: ExportRenderer(typeof(CustomFrame), typeof(GalbeRio.Droid.CustomRenderer.CustomFrameRenderer))]
namespace GalbeRio.Droid.CustomRenderer
{
    public class CustomFrameRenderer : XamarinAndroid.FrameRenderer
    {
        public CustomFrameRenderer ( Context context ) : base(context) { }

        protected override void OnElementChanged ( ElementChangedEventArgs<Frame> e )
        {
            base.OnElementChanged(e);

            if (e.NewElement != null && Control != null)
            {
                UpdateCornerRadius();
            }
        }

        protected override void OnElementPropertyChanged ( object sender, PropertyChangedEventArgs e )
        {
            base.OnElementPropertyChanged(sender, e);
            // nameof(CustomFrame) evaluates to the literal "CustomFrame", so this branch also runs
            // for a change notification raised under that name.
            if (e.PropertyName == "CornerRadius" || e.PropertyName == nameof(CustomFrame))
            {
                UpdateCornerRadius();
            }
        }

        /// <summary>
        /// Works only when the background is a GradientDrawable. Nothing changes when the element
        /// is not a CustomFrame. Each corner value is converted from device-independent units to
        /// pixels. For example, a top-left value of 10 at density 3 becomes 30. SetCornerRadii
        /// takes eight floats, one x and y pair per corner, clockwise from top-left, so each pixel
        /// value is repeated to give circular corners, and the array starts 30, 30.
        /// </summary>
        private void UpdateCornerRadius ()
        {
            // Get the underlying GradientDrawable from the background
            var customFrameBackground = Control.Background as GradientDrawable;
            if (customFrameBackground != null)
            {
                // Apply the custom corner radius to all corners
                var radius = (Element as CustomFrame)?.CornerRadius;
                if (radius == null)
                {
                    return;
                }
                var topleft = Context.ToPixels( radius.Value.TopLeft );
                var topright = Context.ToPixels(radius.Value.TopRight);
                var bottomleft = Context.ToPixels(radius.Value.BottomLeft);
                var bottomright = Context.ToPixels(radius.Value.BottomRight);
                var cornerRadii = new float[] {
                    topleft, topleft,  // Top-left corner
                    topright, topright,  // Top-right corner
                    bottomright, bottomright,  // Bottom-right corner
                    bottomleft, bottomleft  // Bottom-left corner
                };
                customFrameBackground.SetCornerRadii(cornerRadii);
            }
        }
    }
}
