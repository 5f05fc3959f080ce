// Stands in for SkiaSharp.Views.Forms.SKCanvasView: a Xamarin.Forms view painted through PaintSurface.
// Headless: each paint draws into an offscreen raster surface the size of the view's layout (1 pixel a unit).
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public SKSize CanvasSize { get; private set; }

        public void InvalidateSurface()
        {
            var info = new SKImageInfo((int)Math.Ceiling(Width), (int)Math.Ceiling(Height));
            // Not laid out yet: the real view has no surface to paint either.
            if (info.Width <= 0 || info.Height <= 0)
                return;
            CanvasSize = new SKSize(info.Width, info.Height);
            using (var surface = SKSurface.Create(info))
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }
}
