using System;
using System.Linq;
using JalvaRel.SharedControls;
using PDUnit.DataModel;
using PDUnit.Online;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace PDUnit.Views
{
    /// <summary>
    /// Live PRPD: the measurement's accumulated phase/amplitude matrix (DeviceController's PRPD),
    /// redrawn on every reading, phase across, amplitude up (YaxisUnits), counts as colour.
    /// </summary>
    public class MatrixPRPDPage : OnlineViewPage
    {
        private readonly SKCanvasView _canvas = new SKCanvasView();
        private readonly Label _indicator = new Label { TextColor = Color.White, FontSize = 24, IsVisible = false };

        public MatrixPRPDPage()
        {
            _canvas.PaintSurface += Canvas_PaintSurface;
            var grid = new Grid();
            grid.Children.Add(_canvas);
            grid.Children.Add(_indicator);
            Build(grid);
        }

        public bool IndicatorVisible
        {
            get => _indicator.IsVisible;
            set => _indicator.IsVisible = value;
        }

        public string YaxisUnits { get; set; }

        /// <summary>
        /// The PRPD last shown.
        /// </summary>
        public PRPDBufferItem Prpd { get; private set; }

        protected override void OnData(OnlineEventEventArgs e)
        {
            Prpd = DeviceController.Current?.GetCurrentPrpd();
            _indicator.Text = $"{ViewModels.RoundTools.SmartRoundFixed(e.Data.Amp)} {YaxisUnits}";
            _canvas.InvalidateSurface();
        }

        public override void RefreshData()
        {
            base.RefreshData();
            Prpd = null;
            _canvas.InvalidateSurface();
        }

        private void Canvas_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            canvas.Clear(new SKColor(76, 76, 76));
            var prpd = Prpd;
            if (prpd?.Matrix == null) return;
            var maxCount = prpd.Matrix.Cast<uint>().DefaultIfEmpty(0u).Max();
            if (maxCount == 0) return;
            var w = e.Info.Width / (float)prpd.Matrix.GetLength(0);
            var h = e.Info.Height / (float)prpd.Matrix.GetLength(1);
            using (var paint = new SKPaint())
                for (var x = 0; x < prpd.Matrix.GetLength(0); x++)
                    for (var y = 0; y < prpd.Matrix.GetLength(1); y++)
                    {
                        var count = prpd.Matrix[x, y];
                        if (count == 0) continue;
                        paint.Color = SKColor.FromHsl(240f * (1 - (float)count / maxCount), 100, 50);
                        canvas.DrawRect(x * w, e.Info.Height - (y + 1) * h, w, h, paint);
                    }
        }
    }
}
