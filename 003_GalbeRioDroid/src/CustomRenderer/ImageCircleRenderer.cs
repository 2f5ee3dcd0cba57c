/*
 * Draws ImageCircle images clipped to a circle with a colored ring around them. DrawChild clips
 * the canvas to a circle and lets the base draw the image inside it. It then strokes the element's
 * BorderColor at BorderWidth along the same circle. On older Android versions the view switches to
 * software rendering so the path clip works.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using GalbeRio.Droid.CustomRenderer;
using GalbeRio.CustomViews;

[assembly: ExportRenderer(typeof(ImageCircle), typeof(ImageCircleRenderer))]

namespace GalbeRio.Droid.CustomRenderer
{
    public class ImageCircleRenderer : ImageRenderer
    {
        public ImageCircleRenderer(Context context) : base(context)
        {
            this.AutoPackage = false;
        }

        protected override bool DrawChild(Canvas canvas, global::Android.Views.View child, long drawingTime)
        {
            try
            {
                // Integer math: a 200x150 view gives a radius of 75, minus half the fixed 10-unit
                // stroke, so 70, centered at (100, 75).
                var radius = Math.Min(Width, Height) / 2;
                var strokeWidth = 10;
                radius -= strokeWidth / 2;

                var path = new Path();
                path.AddCircle(Width / 2, Height / 2, radius, Path.Direction.Ccw);

                // Save and Restore limit the clip to the child drawing, so the ring drawn
                // afterwards is not cut off by it.
                canvas.Save();
                canvas.ClipPath(path);
                var result = base.DrawChild(canvas, child, drawingTime);
                canvas.Restore();

                var path2 = new Path();
                path2.AddCircle(Width / 2, Height / 2, radius, Path.Direction.Ccw);

                var element = this.Element as ImageCircle;

                //Sets de Circle Color
                var paint = new Paint();
                paint.AntiAlias = true;
                paint.StrokeWidth = (float)element.BorderWidth;
                paint.SetStyle(Paint.Style.Stroke);
                paint.Color = element.BorderColor.ToAndroid();

                canvas.DrawPath(path2, paint);

                paint.Dispose();
                path2.Dispose();

                return result;
            }
            catch (Exception e)
            {

            }

            // Any failure in the circular drawing, such as an element that is not an ImageCircle,
            // falls through to a plain, unclipped draw of the child.
            return base.DrawChild(canvas, child, drawingTime);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement == null)
            {
                // Clipping to a path is not hardware accelerated before API 18, so on those
                // versions this view is rendered in software.
                if ((int)Build.VERSION.SdkInt < 18)
                    SetLayerType(LayerType.Software, null);
            }
        }
    }
}
