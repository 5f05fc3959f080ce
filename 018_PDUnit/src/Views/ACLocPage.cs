using System.Collections.Generic;
using JalvaRel.Data;
using JalvaRel.Data.AR700Wireless;
using PDUnit.DataModel;
using PDUnit.DeviceControllers;
using PDUnit.Online;
using PDUnit.ViewModels;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace PDUnit.Views
{
    /// <summary>
    /// Acoustic location with the AR700: the channels' amplitudes and arrival delays go to
    /// ACLocPageViewModel, which finds the discharge point over the sensor layout; the page shows
    /// the sensors, the point and its depth.
    /// </summary>
    public class ACLocPage : ContentPage
    {
        private readonly SKCanvasView _canvas = new SKCanvasView();
        private AR700OnlineReader _reader;

        public ACLocPage()
        {
            ViewModel = new ACLocPageViewModel(Redraw);
            BindingContext = ViewModel;
            var amps = new Label { TextColor = Color.White };
            amps.SetBinding(Label.TextProperty, nameof(ACLocPageViewModel.AmpText));
            var depth = new Label { TextColor = Color.White, FontSize = 24, AutomationId = "depth" };
            depth.SetBinding(Label.TextProperty, nameof(ACLocPageViewModel.Depth));
            _canvas.PaintSurface += Canvas_PaintSurface;
            var grid = new Grid { BackgroundColor = Color.FromHex("#4C4C4C") };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition());
            grid.Children.Add(new StackLayout { Children = { depth, amps } });
            Grid.SetRow(_canvas, 1);
            grid.Children.Add(_canvas);
            Content = grid;
        }

        public ACLocPageViewModel ViewModel { get; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel.Reset();
            Attach();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Detach();
        }

        /// <summary>
        /// Takes the location data of the running AR700 reader.
        /// </summary>
        public void Attach()
        {
            Detach();
            _reader = DeviceController.Current?.Reader as AR700OnlineReader;
            if (_reader != null)
                _reader.LocationDataReceived += Reader_LocationDataReceived;
        }

        private void Detach()
        {
            if (_reader != null)
                _reader.LocationDataReceived -= Reader_LocationDataReceived;
            _reader = null;
        }

        private void Reader_LocationDataReceived(stHeaderAR700 header, List<AEDelayGroup> delays)
        {
            ViewModel.StartCalculate(header, delays);
        }

        private void Redraw()
        {
            while (ViewModel.Approach())
            {
            }
            ViewModel.SetDy();
            _canvas.InvalidateSurface();
        }

        private void Canvas_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            canvas.Clear(new SKColor(76, 76, 76));
            if (ViewModel.CoordinatesAbsolute == null || ViewModel.MaxSize <= 0) return;
            var scale = System.Math.Min(e.Info.Width, e.Info.Height) / (float)ViewModel.MaxSize;
            using (var paint = new SKPaint { Color = SKColors.White })
            {
                foreach (var s in ViewModel.CoordinatesAbsolute)
                    canvas.DrawCircle((float)s.X * scale, (float)s.Y * scale, 6, paint);
                var p = ViewModel.CurrentPoint;
                if (p != null)
                {
                    paint.Color = SKColors.Red;
                    canvas.DrawCircle((float)p.X * scale, (float)p.Y * scale, (float)System.Math.Max(0.01, ViewModel.CurrentPointRadius) * scale, paint);
                }
            }
        }
    }
}
