/*
 * Makes LoginEntry fields transparent on Android by clearing the native EditText background on
 * each element change, which also removes its default underline; a null Control is skipped.
 */
using Android.Graphics;
using Xamarin.Forms.Platform.Android;
using GalbeRio.Droid.CustomRenderer;

[assembly: Xamarin.Forms.ExportRenderer(typeof(GalbeRio.CustomControls.LoginEntry), typeof(LoginEntryRenderer))]
namespace GalbeRio.Droid.CustomRenderer
{
    public class LoginEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(global::Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);
            Control?.SetBackgroundColor(Color.Transparent);
        }
    }
}
