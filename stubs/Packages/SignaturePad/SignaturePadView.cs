// Stand-in for SignaturePad.Forms (not served here): a pad that keeps the strokes drawn on it and renders them to a PNG image.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public enum SignatureImageFormat
    {
        Png,
        Jpeg
    }

    /// <summary>How the image is drawn; anything left null takes the pad's own value.</summary>
    public class ImageConstructionSettings
    {
        public Color? StrokeColor { get; set; }
        public Color? BackgroundColor { get; set; }
        public float? StrokeWidth { get; set; }

        /// <summary>Blank margin around the signature, in pixels.</summary>
        public float? Padding { get; set; }
    }

    /// <summary>The drawing surface: each finished stroke is a list of points in pad units.</summary>
    public class SignaturePadCanvasView : View
    {
        readonly List<Point[]> _strokes = new List<Point[]>();

        public event EventHandler StrokeCompleted;

        public IReadOnlyList<IReadOnlyList<Point>> Strokes => _strokes;

        public IEnumerable<Point> Points => _strokes.SelectMany(stroke => stroke);

        public bool IsBlank => _strokes.Count == 0;

        /// <summary>What the platform reports when the user lifts the finger after drawing.</summary>
        public void AddStroke(IEnumerable<Point> points)
        {
            var stroke = points?.ToArray() ?? new Point[0];
            if (stroke.Length == 0)
            {
                return;
            }

            _strokes.Add(stroke);
            StrokeCompleted?.Invoke(this, EventArgs.Empty);
        }

        public void Clear()
        {
            _strokes.Clear();
        }
    }

    /// <summary>The canvas with a "Clear" label over it; tapping the label clears the pad.</summary>
    public class SignaturePadView : Grid
    {
        public SignaturePadView()
        {
            SignaturePadCanvas = new SignaturePadCanvasView();
            ClearLabel = new Label
            {
                Text = "Clear",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                IsVisible = false
            };
            ClearLabel.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(Clear) });
            SignaturePadCanvas.StrokeCompleted += (sender, e) =>
            {
                ClearLabel.IsVisible = true;
                StrokeCompleted?.Invoke(this, EventArgs.Empty);
            };
            Children.Add(SignaturePadCanvas);
            Children.Add(ClearLabel);
        }

        public event EventHandler StrokeCompleted;

        public SignaturePadCanvasView SignaturePadCanvas { get; }

        public Label ClearLabel { get; }

        public Color StrokeColor { get; set; } = Color.Black;

        public float StrokeWidth { get; set; } = 2f;

        public IEnumerable<Point> Points => SignaturePadCanvas.Points;

        public bool IsBlank => SignaturePadCanvas.IsBlank;

        public void Clear()
        {
            SignaturePadCanvas.Clear();
            ClearLabel.IsVisible = false;
        }

        /// <summary>
        /// The signature cropped to its strokes, or null when nothing is drawn. Both formats
        /// come back as PNG data: this stand-in has no JPEG encoder.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, ImageConstructionSettings settings = null)
        {
            if (IsBlank)
            {
                return Task.FromResult<Stream>(null);
            }

            var background = settings?.BackgroundColor ?? BackgroundColor;
            if (background.R < 0)
            {
                background = Color.White;
            }

            var png = SignatureImage.Render(
                SignaturePadCanvas.Strokes,
                settings?.StrokeColor ?? StrokeColor,
                background,
                settings?.StrokeWidth ?? StrokeWidth,
                settings?.Padding ?? 5f);
            return Task.FromResult<Stream>(new MemoryStream(png));
        }
    }
}
