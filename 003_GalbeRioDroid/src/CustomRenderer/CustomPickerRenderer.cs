/*
 * Sets the hint text color of CustomPicker's native control to white on element changes.
 */
using Android.Graphics;
using Xamarin.Forms.Platform.Android;
using GalbeRio.Droid.CustomRenderer;

[assembly: Xamarin.Forms.ExportRenderer(typeof(GalbeRio.CustomControls.CustomPicker), typeof(CustomPickerRenderer))]
namespace GalbeRio.Droid.CustomRenderer
{
    public class CustomPickerRenderer : PickerRenderer
    {
        protected override void OnElementChanged(global::Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Picker> e)
        {
            base.OnElementChanged(e);

            // The condition holds for any real element change, so the hint color is written on
            // attach and on detach alike.
            if (e.OldElement != null || e.NewElement != null)
            {
                Control.SetHintTextColor(Color.Rgb(255, 255, 255));
            }

        }
    }
}
