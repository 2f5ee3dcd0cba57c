/*
 * Styles CustomTimePicker's native field after each element property change. It uses the same
 * size, gravity, white background and end alignment as the date picker, plus a top padding chosen
 * from screen height.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using GalbeRio.Droid.CustomRenderer;

[assembly: Xamarin.Forms.ExportRenderer(typeof(GalbeRio.CustomControls.CustomTimePicker), typeof(CustomTimePickerRender))]
namespace GalbeRio.Droid.CustomRenderer
{
    public class CustomTimePickerRender : TimePickerRenderer
    {
        Android.App.TimePickerDialog dialog;

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (this.Control != null)
            {
                this.Control.TextSize = 13;
                this.Control.Gravity = Android.Views.GravityFlags.Right;
                this.Control.SetBackgroundColor(Color.White);
                this.Control.TextAlignment = Android.Views.TextAlignment.TextEnd;

                // The cutoff here is 1200, not the 1190 the borderless picker uses, so a height of
                // 1195 gets 10 px here but 30 px there; only the top padding is set.
                var padding = App.AndroidScreenHeight > 1200 ? 30 : 10;

                this.Control.SetPadding(0, padding, 0, 0);
            }
        }

    }
}
