/*
 * Touch listener that keeps scroll gestures inside the touched view. It asks the parent not to
 * intercept on every event and releases that request when the gesture ends. Returning false lets
 * the view still handle the touch itself.
 */
using Android.Views;

namespace GalbeRio.Droid.CustomRenderer
{
    public class DroidTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        public bool OnTouch ( View v, MotionEvent e )
        {
            v.Parent?.RequestDisallowInterceptTouchEvent(true);
            if ((e.Action & MotionEventActions.Up) != 0 &&
                (e.ActionMasked & MotionEventActions.Up) != 0)
            {
                v.Parent?.RequestDisallowInterceptTouchEvent(false);
            }
            return false;
        }
    }
}
