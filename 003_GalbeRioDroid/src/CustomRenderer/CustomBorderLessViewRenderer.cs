/*
 * Restyles the native picker of CustomBorderLessView after each element property change: text size
 * 13, right gravity, a white background, and a top padding chosen from App.AndroidScreenHeight.
 */
using System.ComponentModel;
using Android.Graphics;
using Xamarin.Forms.Platform.Android;
using GalbeRio.Droid.CustomRenderer;

[assembly: Xamarin.Forms.ExportRenderer(typeof(GalbeRio.CustomControls.CustomBorderLessView), typeof(CustomBorderLessViewRenderer))]
namespace GalbeRio.Droid.CustomRenderer
{
    public class CustomBorderLessViewRenderer : PickerRenderer
    {
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (this.Control != null)
            {
                this.Control.TextSize = 13;
                this.Control.Gravity = Android.Views.GravityFlags.Right;
                this.Control.SetBackgroundColor(Color.White);

                // Heights above 1190 get 30 px of top padding and others get 10, so 1280 gives 30
                // and 1080 gives 10; only the top edge is padded.
                var padding = App.AndroidScreenHeight > 1190 ? 30 : 10;

                this.Control.SetPadding(0, padding, 0, 0);
            }
        }
    }
}
