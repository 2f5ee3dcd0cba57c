/*
 * Applies the scroll view renderer's gesture wiring to SwipeableTableView. A detector owned by
 * each renderer receives every touch and generic-motion event, and its swipe events become
 * OnSwipeLeft, OnSwipeRight, OnSwipeUp and OnSwipeDown calls on the element. Subscriptions are
 * added when the first element attaches and removed when the element goes away.
 */
using System;
using Android.Runtime;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using GalbeRio.CustomControls;
using GalbeRio.CustomControls.Control;
using GalbeRio.Droid;
using GalbeRio.Droid.CustomRenderer;

namespace GalbeRio.Droid.CustomRenderer
{
    class SwipeableTableViewRenderer : ViewRenderer
    {
        readonly RefreshGestureListener _listener;
        readonly GestureDetector _detector;

        public SwipeableTableViewRenderer()
        {
            _listener = new RefreshGestureListener();
            _detector = new GestureDetector(_listener);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null)
            {
                GenericMotion -= HandleGenericMotion;
                Touch -= HandleTouch;

                _listener.OnSwipeLeft -= HandleOnSwipeLeft;
                _listener.OnSwipeRight -= HandleOnSwipeRight;
                _listener.OnSwipeUp -= HandleOnSwipeTop;
                _listener.OnSwipeDown -= HandleOnSwipeDown;
            }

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

        /// <summary>
        /// Unlike the scroll view renderer, this handler does not set e.Handled.
        /// </summary>
        void HandleTouch(object sender, TouchEventArgs e)
        {
            _detector.OnTouchEvent(e.Event);
        }

        void HandleGenericMotion(object sender, GenericMotionEventArgs e)
        {
            _detector.OnTouchEvent(e.Event);
        }

        /// <summary>
        /// Each swipe handler casts Element to SwipeableTableView, so any other view type throws
        /// InvalidCastException on the first detected swipe.
        /// </summary>
        void HandleOnSwipeLeft(object sender, EventArgs e)
        {
            ((SwipeableTableView)Element).OnSwipeLeft();
        }

        void HandleOnSwipeRight(object sender, EventArgs e)
        {
            ((SwipeableTableView)Element).OnSwipeRight();
        }

        void HandleOnSwipeTop(object sender, EventArgs e)
        {
            ((SwipeableTableView)Element).OnSwipeUp();
        }

        void HandleOnSwipeDown(object sender, EventArgs e)
        {
            ((SwipeableTableView)Element).OnSwipeDown();
        }
    }
}
