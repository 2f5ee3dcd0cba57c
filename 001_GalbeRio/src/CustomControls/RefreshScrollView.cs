/*
 * A ScrollView that exposes four swipe events along with public methods that raise them; each
 * method does nothing when no handler is attached.
 */
using System;
using Xamarin.Forms;

namespace GalbeRio.CustomControls
{
    public class RefreshScrollView : ScrollView
    {
        public event EventHandler SwipeDown;
        public event EventHandler SwipeUp;
        public event EventHandler SwipeLeft;
        public event EventHandler SwipeRight;

        public void OnSwipeDown()
        {
            if (SwipeDown != null)
            {
                // The event args passed are null, not EventArgs.Empty, so handlers must not use e.
                SwipeDown(this, null);
            }
        }

        public void OnSwipeUp()
        {
            if (SwipeUp != null)
            {
                SwipeUp(this, null);
            }
        }

        public void OnSwipeLeft()
        {
            if (SwipeLeft != null)
            {
                SwipeLeft(this, null);
            }
        }

        public void OnSwipeRight()
        {
            if (SwipeRight != null)
            {
                SwipeRight(this, null);
            }
        }
    }
}
