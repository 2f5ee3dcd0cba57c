/*
 * Gives a BroadcastMessageSeenLegendView its colored dot on Android. When the Forms element
 * attaches, the renderer stores a callback in the element's
 * BroadcastMessageSeenLegendViewDelegate, and each later call with a SeenLegendType swaps the
 * native button's background drawable. No background is chosen at attach time, so the button keeps
 * its default look until the shared view invokes the delegate.
 */
using System;
using Android.Content;
using Xamarin.Forms.Platform.Android;
using GalbeRio.Droid.CustomRenderer;
using GalbeRio.Views.Common.BroadcastMessages;

[assembly: Xamarin.Forms.ExportRenderer(typeof(BroadcastMessageSeenLegendView), typeof(BroadcastMessageSeenLegendViewRenderer))]
namespace GalbeRio.Droid.CustomRenderer
{
    public class BroadcastMessageSeenLegendViewRenderer : ButtonRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);

            // Detach passes a null NewElement; returning here leaves no callback wired to an
            // element that is going away.
            if (e.NewElement == null) return;

            var broadcastVie = (BroadcastMessageSeenLegendView)Element;

            broadcastVie.BroadcastMessageSeenLegendViewDelegate = new Action<SeenLegendType>((status) =>
            {
                setBackgroundResourceFilled(status);
            });

        }

        /// <summary>
        /// Seen maps to the green mark and NotSeen to the red circle. NothingToDo and any unlisted
        /// value leave background at 0, which SetBackgroundResource treats as removing the
        /// background. Elevation is zeroed so no button shadow shows around the drawable.
        /// </summary>
        void setBackgroundResourceFilled(SeenLegendType status)
        {
            if (Control == null) return;

            var background = 0;

            switch (status)
            {
                case SeenLegendType.Seen: background = Resource.Drawable.circleGreenMark; break;
                case SeenLegendType.NotSeen: background = Resource.Drawable.circleRed; break;
                case SeenLegendType.NothingToDo: break;
            }

            Control.Elevation = 0f;
            Control.SetBackgroundResource(background);
        }
    }
}
