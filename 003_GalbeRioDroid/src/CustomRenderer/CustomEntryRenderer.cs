/*
 * Applies CustomEntry's alignment, border and underline options to the native EditText once, when
 * an element attaches. Later changes to those properties are not picked up, because the renderer
 * only overrides OnElementChanged. Plain Entry elements and a missing native control exit early.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using GalbeRio.CustomControls.Control;
using GalbeRio.Droid.CustomRenderer;

[assembly: Xamarin.Forms.ExportRenderer(typeof(GalbeRio.CustomControls.Control.CustomEntry), typeof(CustomEntryRenderer))]

namespace GalbeRio.Droid.CustomRenderer
{
    public class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);

            if (Control == null) return;


            var customEntry = e.NewElement as CustomEntry;
            if (customEntry == null) return;

            // An alignment value outside these three cases leaves the native gravity and text
            // alignment at their defaults.
            switch (customEntry.TextAlignment)
            {
                case CustomEntryTextAlignment.Left:
                    Control.Gravity = Android.Views.GravityFlags.Left;
                    Control.TextAlignment = Android.Views.TextAlignment.Gravity;
                    break;
                case CustomEntryTextAlignment.Right:
                    Control.Gravity = Android.Views.GravityFlags.Right;
                    Control.TextAlignment = Android.Views.TextAlignment.TextEnd;
                    break;
                case CustomEntryTextAlignment.Center:
                    Control.Gravity = Android.Views.GravityFlags.Center;
                    // Center uses center text alignment together with center gravity.
                    Control.TextAlignment = Android.Views.TextAlignment.Center;
                    break;
            }

            // A transparent GradientDrawable replaces the renderer's own background. The raw input
            // type is also reset to the no-suggestions flag, which turns off the suggestion strip.
            if (customEntry.HasBorder == false)
            {
                var gd = new GradientDrawable();
                gd.SetColor(Android.Graphics.Color.Transparent.ToArgb());
                Background = gd;
                Control.SetRawInputType(Android.Text.InputTypes.TextFlagNoSuggestions);
            }

            // Unlike the border case, this transparent drawable goes on the native EditText
            // itself, replacing the default background that draws the underline. When both flags
            // are false, both backgrounds become transparent.
            if (customEntry.HasUnderline == false)
            {
                // Hides underline

                GradientDrawable border = new GradientDrawable();

                border.SetColor(Android.Graphics.Color.Transparent.ToArgb());
                Control.SetBackgroundDrawable(border);
                Control.SetRawInputType(Android.Text.InputTypes.TextFlagNoSuggestions);
            }
        }
    }
}
