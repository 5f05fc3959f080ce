/*
 * Draws an image centred on a Skia canvas with up to three translucent, labelled circles placed
 * around it. ResetVpo stores the three label texts and requests a repaint. The paint handler then
 * scales the image to the canvas and positions one circle per label relative to the image's drawn
 * size.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalvaRel.BLE.Gui
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VPOView : ContentView
    {
        public VPOView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Maps value linearly from [min, max] onto [minScale, maxScale], clamping outside inputs.
        /// For example, 5 in [0, 10] onto [0, 100] gives 50. When min equals max, a value equal to
        /// both yields 0/0 = NaN, so minScale is returned.
        /// </summary>
        static double ScaleValue(double value, double min, double max, double minScale, double maxScale)
        {
            if (value < min)
            {
                return minScale;
            }

            if (value > max)
            {
                return maxScale;
            }

            var scale = minScale + (value - min) / (max - min) * (maxScale - minScale);

            if (double.IsNaN(scale) || double.IsInfinity(scale))
            {
                return minScale;
            }

            if (scale < minScale)
                scale = minScale;
            if (scale > maxScale)
                scale = maxScale;

            return scale;
        }

        public string TTop { get; set; }
        public string TRight { get; set; }
        public string TLeft { get; set; }
        public void ResetVpo(string top, string right, string left)
        {
            this.TTop = top;
            this.TRight = right;
            this.TLeft = left;
            // The texts are read only during painting, so the surface must be invalidated for new
            // labels to appear.
            canvas.InvalidateSurface();
        }

        void OnPainting(object sender, SKPaintSurfaceEventArgs e)
        {
            try
            {
                var surface = e.Surface;
                var canvas = surface.Canvas;

                // The canvas is cleared on every paint so earlier circles and labels do not
                // remain.
                canvas.Clear(SKColors.White);

                var c = (sender as SKCanvasView);
                var hh = c.CanvasSize.Height;
                var ww = c.CanvasSize.Width;
                var min = Math.Min(hh, ww);
                using (SKImage image = SkiaResourceManager.Instance.DecodeImageAsync("d_vib_1024.png"))
                {
                    var maxim = Math.Max(image.Width, image.Height);
                    // Divisor that makes the image's larger side 60% of the smaller canvas side.
                    // Example: a 1024-pixel image on a 500-pixel minimum gives mm ≈ 3.41, so w ≈
                    // 300.
                    var mm = maxim / min / 0.6f;
                    var w = image.Width / mm;
                    var h = image.Height / mm;
                    var centerX = ww / 2;
                    var centerY = hh / 2;
                    canvas.DrawImage(image, SKRect.Create(centerX - w / 2, centerY - h / 2, w, h), null);
                    // Circle radius is 8% of the smaller canvas side.
                    var p = min * 0.08f;
                    DrawCorcle(canvas, min, p, new SKPoint(centerX, centerY - h / 1.5f), TTop);
                    DrawCorcle(canvas, min, p, new SKPoint(centerX + w / 1.8f , centerY + w / 3.6f), TRight);
                    DrawCorcle(canvas, min, p, new SKPoint(centerX - w / 1.6f, centerY + h / 2 - p / 2), TLeft);
                }

            }catch
            {
 
            }
        }

        static void DrawCorcle(SKCanvas canvas,float min,float radius, SKPoint sp,string text)
        {
            // A null or empty label suppresses the whole circle, not just its text.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            using (var fillPaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = SKColors.DodgerBlue.WithAlpha(100)
            })
            {
                canvas.DrawCircle(sp, radius, fillPaint);
            }

            using (var strokePaint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = SKColors.DarkBlue,
                StrokeWidth = 2
            })
            {
                canvas.DrawCircle(sp, radius, strokePaint);
            }
            using (var paint = new SKPaint
            {
                Color = SKColors.DarkBlue
            })
            {
                var w = paint.MeasureText(text);
                // Text width grows linearly with TextSize, so scaling the default size this way
                // makes the label about 12.5% of min wide.
                var size = 0.125f * min * paint.TextSize / w;
                paint.TextSize = size;
                SKRect length = new SKRect();
                paint.MeasureText(text, ref length);
                // Centres the measured text on the point, shifted slightly up and left by 7% of
                // the radius.
                canvas.DrawText(text, new SKPoint(sp.X - length.Width / 2 - radius * 0.07f, sp.Y + length.Height / 2 - radius * 0.07f), paint);
            }
        }
    }
}
