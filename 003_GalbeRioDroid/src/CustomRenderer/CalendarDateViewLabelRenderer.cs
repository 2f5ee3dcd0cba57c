/*
 * Colors a calendar day number by its event type and selection state. On attach the renderer
 * paints the day once as unselected, using the element's current CalendarDateViewEvent. It then
 * hands the element a CalendarDateViewDelegate that repaints with any (isSelected, event) pair the
 * shared calendar code passes later. Dispose sets a flag that turns later delegate calls into
 * no-ops.
 */
using System;
using Android.Content;
using Android.Graphics;
using Xamarin.Forms.Platform.Android;
using GalbeRio.CustomControls.Calendar;
using GalbeRio.Droid.CustomRenderer;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CalendarDateViewNumber), typeof(CalendarDateViewLabelRenderer))]

namespace GalbeRio.Droid.CustomRenderer
{
    public class CalendarDateViewLabelRenderer : ButtonRenderer
    {
        /// <summary>
        /// Set by Dispose. The delegate held by the Forms element can still be called after this
        /// renderer is disposed, and this flag makes such calls return before they touch the native
        /// control.
        /// </summary>
        private bool _isDispose;

        public CalendarDateViewLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null) return;

            var calendarViewDay = (CalendarDateViewNumber)Element;

            calendarViewDay.CalendarDateViewDelegate = new Action<bool, CalendarDateViewEvent>((isSelected, status) =>
            {
                setBackgroundResourceFilled(isSelected, status);
            });

            setBackgroundResourceFilled(false, calendarViewDay.CalendarDateViewEvent);
        }

        protected override void Dispose(bool disposing)
        {
            _isDispose = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Text starts white and the background at 0, which means no background. Each event type
        /// picks a drawable, and some also switch the text to black. Selection overrides both: a
        /// selected Adendum day gets circleGradientDx with black text instead of the yellow
        /// gradient. An event value not listed keeps white text with no background.
        /// </summary>
        private void setBackgroundResourceFilled(bool isSelected, CalendarDateViewEvent status)
        {
            if (_isDispose) return;
            if (Control == null) return;
            
            var background = 0;

            var color = Color.White;

            switch (status)
            {
                case CalendarDateViewEvent.All: background = Resource.Drawable.circleGradientLarge; color = Color.Black; break;
                case CalendarDateViewEvent.Base: background = Resource.Drawable.circleGradientBlue; break;
                case CalendarDateViewEvent.Adendum: background = Resource.Drawable.circleGradientYellow; color = Color.Black; break;
                case CalendarDateViewEvent.AdendumClochemerle: background = Resource.Drawable.circleGradientSmallYellow; break;
                case CalendarDateViewEvent.Clochemerle: background = Resource.Drawable.circleGradientGreen; color = Color.Black; break;
                case CalendarDateViewEvent.ClochemerleBase: background = Resource.Drawable.circleGradientSmallGreen; break;
                case CalendarDateViewEvent.ActiveEvent: background = 0; color = Color.Black; break;
                case CalendarDateViewEvent.Unknown: background = 0; color = Color.Black; break;
            }

            if (isSelected)
            {
                background = Resource.Drawable.circleGradientDx;
                color = Color.Black;
            }

            Control.Elevation = 0f;
            Control.SetTextColor(color);
            Control.SetBackgroundResource(background);
        }
    }
}
