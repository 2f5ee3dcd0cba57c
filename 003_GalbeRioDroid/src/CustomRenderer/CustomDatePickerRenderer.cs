/*
 * Styles the native date field of CustomDatePicker after the base renderer has handled each
 * element property change: text size 13, right gravity, a white background and end text alignment.
 * The values are written again on every change rather than once at creation, and nothing happens
 * while Control is null.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using GalbeRio.Droid.CustomRenderer;

[assembly: Xamarin.Forms.ExportRenderer(typeof(GalbeRio.CustomControls.CustomDatePicker), typeof(CustomDatePickerRenderer))]
namespace GalbeRio.Droid.CustomRenderer
{
    public class CustomDatePickerRenderer : DatePickerRenderer
    {
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (this.Control != null)
            {
                this.Control.TextSize = 13;
                this.Control.Gravity = Android.Views.GravityFlags.Right;
                this.Control.SetBackgroundColor(Color.White);

                this.Control.TextAlignment = Android.Views.TextAlignment.TextEnd;
            }
        }

    }
}
