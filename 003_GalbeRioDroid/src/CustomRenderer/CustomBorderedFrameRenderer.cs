using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace GalbeRio.Droid.CustomRenderer
{
    /// <summary>
    /// Custom bordered frame renderer.
    /// </summary>
    public class CustomBorderedFrameRenderer : FrameRenderer
    {
        /// <summary>
        /// Draw the specified canvas.
        /// </summary>
        /// <param name="canvas">Canvas.</param>
        public override void Draw(Canvas canvas)
        {
            // The frame background is drawn first so the outline below paints over it rather than
            // under it.
            base.Draw(canvas);
            base.Draw(canvas);

            var element = Element as CustomBorderedFrame;
            // Element is cast with "as", so this renderer expects a CustomBorderedFrame; any other
            // Frame leaves element null here.
            DrawOutline(canvas, canvas.Width, canvas.Height, element.CornerRadius);
        }

        /// <summary>
        /// Draws the outline.
        /// </summary>
        /// <param name="canvas">Canvas.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="cornerRadius">Corner radius.</param>
        void DrawOutline(Canvas canvas, int width, int height, float cornerRadius)
        {
            var paint = new Paint();
            paint.AntiAlias = true;

            // Paint, path and rect are Java-backed objects created here, so each is
            // disposed when drawing ends instead of waiting for the garbage collector.
            using (paint)
            using (var path = new Path())
            using (var rect = new RectF(0, 0, width, height))
            {
                // Corner radius is given in device-independent units and converted to pixels, so
                // corners keep the same visual size across screen densities.
                var x = Forms.Context.ToPixels(cornerRadius);
                var y = Forms.Context.ToPixels(cornerRadius);

                path.AddRoundRect(rect, x, y, Path.Direction.Cw);

                // Stroke width is in raw pixels, not converted like the radius, so the outline
                // gets thinner on denser screens.
                paint.StrokeWidth = 2;
                paint.SetStyle(Paint.Style.Stroke);
                paint.Color = Android.Graphics.Color.ParseColor("#7e7e7e");
                canvas.DrawPath(path, paint);
            }
        }
    }
}
