/*
 * Attaches a plain ButtonRenderer to CalendarDateViewEventView; OnElementChanged only runs the
 * base setup and adds no styling of its own.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using GalbeRio.CustomControls.Calendar;
using GalbeRio.Droid.CustomRenderer;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CalendarDateViewEventView), typeof(CalendarEventViewRenderer))]

namespace GalbeRio.Droid.CustomRenderer
{
    public class CalendarEventViewRenderer : ButtonRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);
        }

        /// <summary>
        /// Maps each event type to the same gradient drawables the day-number renderer uses,
        /// without touching the text color. ActiveEvent and any unlisted value leave background at
        /// 0, which clears the button's background. Control is dereferenced directly, so this must
        /// only run once the native control exists.
        /// </summary>
        void setBackgroundResourceFilled(CalendarDateViewEvent e)
        {
            int background = 0;

            switch (e)
            {
                case CalendarDateViewEvent.All: background = Resource.Drawable.circleGradientLarge; break;
                case CalendarDateViewEvent.Base: background = Resource.Drawable.circleGradientBlue; break;
                case CalendarDateViewEvent.Adendum: background = Resource.Drawable.circleGradientYellow; break;
                case CalendarDateViewEvent.AdendumClochemerle: background = Resource.Drawable.circleGradientSmallYellow; break;
                case CalendarDateViewEvent.Clochemerle: background = Resource.Drawable.circleGradientGreen; break;
                case CalendarDateViewEvent.ClochemerleBase: background = Resource.Drawable.circleGradientSmallGreen; break;
                case CalendarDateViewEvent.ActiveEvent: background = 0; break;
            }

            Control.SetBackgroundResource(background);
        }
    }
}
