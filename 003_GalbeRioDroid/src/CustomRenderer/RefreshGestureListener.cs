/*
 * Classifies a fling into one of four swipe directions and raises the matching event. The axis
 * with the larger movement wins. The swipe counts only if that axis moved more than 100 px and its
 * velocity is over 120 px per second. Events are raised with null event args.
 */
using System;
using Android.Views;
using Android.Runtime;
using Xamarin.Forms.Platform.Android;
using GalbeRio.CustomControls;
using GalbeRio.Droid;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Graphics;

namespace GalbeRio.Droid.CustomRenderer
{
    public class RefreshGestureListener : GestureDetector.SimpleOnGestureListener
    {
        public event EventHandler OnSwipeDown;
        public event EventHandler OnSwipeUp;
        public event EventHandler OnSwipeLeft;
        public event EventHandler OnSwipeRight;

        public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            float dy = (float)e2.GetY() - (float)e1.GetY();
            float dx = (float)e2.GetX() - (float)e1.GetX();
            // Ties go to the vertical branch. For example, dx 150, dy 40 and velocityX 500 raise
            // OnSwipeRight, while dx -80 on the same fling raises nothing because 80 is under the
            // distance threshold.
            if (System.Math.Abs(dx) > System.Math.Abs(dy))
            {
                if (System.Math.Abs(dx) > SWIPE_THRESHOLD && System.Math.Abs(velocityX) > SWIPE_VELOCITY_THRESHOLD)
                {
                    if (dx > 0)
                    {
                        OnSwipeRight?.Invoke(this, null);
                    }
                    else
                    {
                        OnSwipeLeft?.Invoke(this, null);
                    }
                }

            }
            else
            {
                if (System.Math.Abs(dy) > SWIPE_THRESHOLD && System.Math.Abs(velocityY) > SWIPE_VELOCITY_THRESHOLD)
                {
                    // Screen Y grows downward, so a positive dy is a downward swipe.
                    if (dy > 0)
                    {
                        OnSwipeDown?.Invoke(this, null);
                    }
                    else
                    {
                        OnSwipeUp?.Invoke(this, null);
                    }
                }
            }

            // The fling is reported as consumed even when no event fires.
            return true;
        }

        static int SWIPE_THRESHOLD = 100;
        static int SWIPE_VELOCITY_THRESHOLD = 120;
    }
}
