// Stands in for SkiaSharp.Views.Forms.SKGLView: a Xamarin.Forms view painted through PaintSurface.
// Headless there is no GL context: each paint draws into an offscreen raster surface the size of the view's layout.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKGLView : View
    {
        public static readonly BindableProperty HasRenderLoopProperty = BindableProperty.Create(nameof(HasRenderLoop), typeof(bool), typeof(SKGLView), false);

        public bool HasRenderLoop
        {
            get => (bool)GetValue(HasRenderLoopProperty);
            set => SetValue(HasRenderLoopProperty, value);
        }

        public event EventHandler<SKPaintGLSurfaceEventArgs> PaintSurface;

        public SKSize CanvasSize { get; private set; }

        public void InvalidateSurface()
        {
            var info = new SKImageInfo((int)Math.Ceiling(Width), (int)Math.Ceiling(Height));
            if (info.Width <= 0 || info.Height <= 0)
                return;
            CanvasSize = new SKSize(info.Width, info.Height);
            using (var surface = SKSurface.Create(info))
                PaintSurface?.Invoke(this, new SKPaintGLSurfaceEventArgs(surface));
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }
}
