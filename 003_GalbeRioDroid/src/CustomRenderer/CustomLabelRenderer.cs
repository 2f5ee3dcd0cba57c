/*
 * Underlines CustomLabel text when its IsUnderlined property is true, both when the element
 * attaches and after each property change, by setting the UnderlineText bit in the native
 * TextView's paint flags.
 */
using Android.Views;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using GalbeRio.CustomControls;
using GalbeRio.Droid.CustomRenderer;

[assembly: ExportRenderer(typeof(GalbeRio.CustomControls.Control.CustomLabel), typeof(CustomLabelRenderer))]
namespace GalbeRio.Droid.CustomRenderer
{
    public class CustomLabelRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            var view = Element as GalbeRio.CustomControls.Control.CustomLabel;
            var control = Control as TextView;
            if (view == null || control == null)
            {
                return;
            }
            UpdateUi(view, control);
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            var view = Element as GalbeRio.CustomControls.Control.CustomLabel;

            // The bit is OR-ed in only while IsUnderlined is true; because OR is idempotent,
            // repeated property changes leave the flags unchanged. When IsUnderlined is false, the
            // flags are left as they are.
            if (view.IsUnderlined)
            {
                Control.PaintFlags = view.IsUnderlined ? Control.PaintFlags | PaintFlags.UnderlineText : Control.PaintFlags & ~PaintFlags.UnderlineText;
            }
        }

        /// <summary>
        /// Static helper for the attach path; it changes nothing when IsUnderlined is false.
        /// </summary>
        private static void UpdateUi(GalbeRio.CustomControls.Control.CustomLabel view, TextView control)
        {
            if (view.IsUnderlined)
            {
                control.PaintFlags = control.PaintFlags | PaintFlags.UnderlineText;
            }
        }
    }
}
