/*
 * Android renderers for a custom button that keep the native button's text in its original casing,
 * remove its padding and mirror the control's IsCustomEnabled value onto the native Enabled state.
 * The settings are applied when the element is first attached and again when the view is attached
 * to a window. Any failure in the window step is reported to App Center Crashes under a fixed
 * method key rather than thrown.
 */
using Android.Content;
using Android.Widget;
using GalbeRio.CustomControls;
using GalbeRio.Droid.CustomRenderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using GalbeRio.Common;
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;

[assembly: ExportRenderer(typeof(CustomButton), typeof(CustomButtonRenderer))]
namespace GalbeRio.Droid.CustomRenderer
{
    public class CustomButtonRenderer : ButtonRenderer
    {
        public CustomButtonRenderer ( Context context ) : base(context)
        {

        }

        protected override void OnElementChanged (ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            // The native control may not exist yet; with no control there is nothing to style, so
            // the method stops here.
            if (Control == null) return;
            Control.SetAllCaps(false);
            Control.SetPadding(0, 0, 0, 0);
            var customButton = Element as CustomButton;
            // A plain Button still gets the casing and padding changes above but keeps its own
            // Enabled state.
            if (customButton == null) return;
            SetCustomButtonEnabled(customButton);
        }

        private void SetCustomButtonEnabled(CustomButton customButton )
        {
            Control.Enabled = customButton.IsCustomEnabled;
        }

        /// <summary>
        /// Repeats the enable and casing settings whenever the view is attached to a window. The
        /// try block is there because a null element or control here throws, and the catch turns
        /// that into a tracked error.
        /// </summary>
        protected override void OnAttachedToWindow ()
        {
            try
            {
                var customButton = Element as CustomButton;
                SetCustomButtonEnabled(customButton);
                Control.SetAllCaps(false);

            }
            catch ( Exception ex )
            {
                var trackErrDic = new Dictionary<string, string>() { { GalbeRio.Common.Constants.ANALYTICS_METHOD_KEY, "CustomButtonRenderer.Android" } };
                Crashes.TrackError(ex, trackErrDic);
            }
        }
    }
}
