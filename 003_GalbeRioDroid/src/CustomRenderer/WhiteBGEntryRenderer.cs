/*
 * Gives entries a white native background when an element attaches, skipping the case where no
 * native control exists yet.
 */
using Android.Graphics;
using Xamarin.Forms.Platform.Android;
using GalbeRio.Droid.CustomRenderer;

namespace GalbeRio.Droid.CustomRenderer
{
    class WhiteBGEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(global::Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.SetBackgroundColor(Android.Graphics.Color.White);
            }
        }
    }
}
