/*
 * Routes touches on a RefreshScrollView's native scroll view through a GestureDetector and turns
 * detected swipes into calls on the element. The constructor builds one listener and one detector
 * per renderer. OnElementChanged subscribes the touch and swipe events when the first element
 * attaches and unsubscribes them when the element is removed. Each swipe handler casts Element to
 * RefreshScrollView.
 */
using System;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using GalbeRio.CustomControls;
using GalbeRio.Droid.CustomRenderer;

[assembly: Xamarin.Forms.ExportRenderer(typeof(RefreshScrollView), typeof(RefreshScrollViewRenderer))]
namespace GalbeRio.Droid.CustomRenderer
{
    public class RefreshScrollViewRenderer : ScrollViewRenderer
    {
        readonly RefreshGestureListener _listener;
        readonly GestureDetector _detector;

        public RefreshScrollViewRenderer()
        {
            _listener = new RefreshGestureListener();
            _detector = new GestureDetector(_listener);
        }

        protected override void OnElementChanged(VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            // Detach arrives with a null NewElement; removing the handlers here stops swipes from
            // reaching an element that is gone.
            if (e.NewElement == null)
            {
                GenericMotion -= HandleGenericMotion;
                Touch -= HandleTouch;

                _listener.OnSwipeLeft -= HandleOnSwipeLeft;
                _listener.OnSwipeRight -= HandleOnSwipeRight;
                _listener.OnSwipeUp -= HandleOnSwipeTop;
                _listener.OnSwipeDown -= HandleOnSwipeDown;
            }

            // Subscribing only when there was no earlier element keeps a swap from one element to
            // another from adding each handler a second time.
            if (e.OldElement == null)
            {
                GenericMotion += HandleGenericMotion;
                Touch += HandleTouch;

                _listener.OnSwipeLeft += HandleOnSwipeLeft;
                _listener.OnSwipeRight += HandleOnSwipeRight;
                _listener.OnSwipeUp += HandleOnSwipeTop;
                _listener.OnSwipeDown += HandleOnSwipeDown;
            }
        }

        void HandleTouch(object sender, TouchEventArgs e)
        {
            _detector.OnTouchEvent(e.Event);
            // Leaving Handled false passes the touch on, so the scroll view still scrolls while
            // the detector watches the same events.
            e.Handled = false;
        }

        void HandleGenericMotion(object sender, GenericMotionEventArgs e)
        {
            _detector.OnTouchEvent(e.Event);
        }

        void HandleOnSwipeLeft(object sender, EventArgs e)
        {
            ((RefreshScrollView)Element).OnSwipeLeft();
        }

        void HandleOnSwipeRight(object sender, EventArgs e)
        {
            ((RefreshScrollView)Element).OnSwipeRight();
        }

        /// <summary>
        /// The listener's up event is routed through this handler to the element's OnSwipeUp.
        /// </summary>
        void HandleOnSwipeTop(object sender, EventArgs e)
        {
            ((RefreshScrollView)Element).OnSwipeUp();
        }

        void HandleOnSwipeDown(object sender, EventArgs e)
        {
            ((RefreshScrollView)Element).OnSwipeDown();
        }
    }
}
