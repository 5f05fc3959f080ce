/*
 * Shows live readings from one BLE device as text labels and SkiaSharp drawings: three level bars,
 * a battery gauge, a temperature gauge and a half-disk cable cross-section with flashing red star
 * markers. When the page appears it subscribes to the shared BleService value events, and it
 * unsubscribes when it disappears. Each event for the selected device copies the device's raw
 * signal list into the shared PDTParameters object through SyncValues, then schedules UpdateValues
 * on the main thread. UpdateValues refreshes the labels, invalidates the canvases and starts a
 * two-second animation that shrinks the markers' size field from MAXRAD to near zero. The paint
 * handlers read that shared state and map every reading onto pixels through ScaleValue.
 */
using JalvaRel.BLE.Gui;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalvaRel.BLE.Gui
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PDTSiglalPage : ContentPage
    {
        /// <summary>
        /// Decoded readings shared by the event handler, the label refresh and every paint handler.
        /// </summary>
        readonly PDTParameters values = new PDTParameters();
        readonly BleDevice _selectedDevice;
        DateTime _lastUpdate = DateTime.MinValue;
        /// <summary>
        /// Gives the random radial jitter of each defect marker, so markers move on every repaint
        /// of the cable canvas.
        /// </summary>
        Random rnd = new Random();
        /// <summary>
        /// Held only while SyncValues writes into values.
        /// </summary>
        readonly object _lock = new object();
        /// <summary>
        /// Measures time since the last animation start; UpdateValues uses it to restart the
        /// animation about once per second while defects remain.
        /// </summary>
        readonly System.Diagnostics.Stopwatch loopInterval = new System.Diagnostics.Stopwatch();
        private const double MAXRAD = 25;
        /// <summary>
        /// Marker size read by DrawPD, which draws each star 2 * radius wide; AnimationLoop
        /// rewrites it.
        /// </summary>
        public double radius = MAXRAD;
        /// <summary>
        /// Times the running animation; while it runs, UpdateValues does not start another one from
        /// the defect branch.
        /// </summary>
        System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();

        /// <summary>
        /// 32 colours from red through yellow to light green, indexed by battery percent so that a
        /// low charge is red.
        /// </summary>
        SKColor[] _palette = OxyPlot.OxyPalette.Interpolate(32, OxyPlot.OxyColors.Red, OxyPlot.OxyColors.Yellow, OxyPlot.OxyColors.LightGreen).Colors
            .Select(c => new SKColor(c.R, c.G, c.B)).ToArray();

        /// <summary>
        /// 32 colours of the Jet map, indexed by temperature over 0 to 80.
        /// </summary>
        SKColor[] _paletteJet = OxyPlot.OxyPalettes.Jet(32).Colors
            .Select(c => new SKColor(c.R, c.G, c.B)).ToArray();


        /// <summary>
        /// Keeps the device whose address later filters the service's value events.
        /// </summary>
        public PDTSiglalPage(BleDevice device)
        {
            InitializeComponent();

            _selectedDevice = device;
        }
        /// <summary>
        /// Async void, so exceptions are caught here and shown through BlePageHelper.OutError
        /// rather than lost.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // The service is initialised before the handler is attached, and the page then
                // pulls the device's current values at once instead of waiting for the first
                // event.
                BleService.Instance.Init();
                BleService.Instance.ValuesChanged += Instance_ValuesChanged;
                SyncValues();
                UpdateValues();
                loopInterval.Restart();
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }
        /// <summary>
        /// Detaching the handler stops event-driven syncing and redraws for this page once it is
        /// off screen.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            BleService.Instance.ValuesChanged -= Instance_ValuesChanged;
        }

        /// <summary>
        /// Raised by the service for any device, so events are filtered by address first;
        /// exceptions are swallowed so a bad event cannot break the service's event loop.
        /// </summary>
        void Instance_ValuesChanged(object sender, BleDeviceValuesChangedEventArgs e)
        {
            try
            {
                if(e.Device.Address.IsEqyals(_selectedDevice.Address))
                { 
                    SyncValues();
                    var time = DateTime.Now;
                    // UpdateValues touches UI elements, so it is posted to the main thread rather
                    // than called on the event's thread.
                    if (values.HasChanges || ((time - _lastUpdate).TotalSeconds > 0))
                    {
                        Device.BeginInvokeOnMainThread(UpdateValues);
                    }
                    _lastUpdate = time;
                }
            }
            catch { }
        }
        /// <summary>
        /// Copies each raw signal into the matching PDTParameters field by the signal's address;
        /// addresses 0 to 23 are mapped and any other address is ignored.
        /// </summary>
        void SyncValues()
        {
           
            try
            {
                lock (_lock)
                {
                    foreach (var v in _selectedDevice.Values)
                    {
                        // Addresses 0 to 4 are levels, battery and temperature, 5 to 16 are four
                        // defect kinds for each of three bands, 17 is sync, 18 to 20 are maxima
                        // and 21 to 23 gains.
                        switch (v.SourceSignal.Address)
                        {
                            case 0:
                                // Casting to int truncates toward zero, e.g. 12.9 becomes 12;
                                // maxima and gains further down keep their double values.
                                values.AmpLF = (int)v.Value;
                                break;
                            case 1:
                                values.AmpHF = (int)v.Value;
                                break;
                            case 2:
                                values.AmpUHF = (int)v.Value;
                                break;
                            case 3:
                                values.Battery = (int)v.Value;
                                break;
                            case 4:
                                values.Temperature = (int)v.Value;
                                break;
                            case 5:
                                values.Defects[0].Noise = (int)v.Value;
                                break;
                            case 6:
                                values.Defects[0].Corona = (int)v.Value;
                                break;
                            case 7:
                                values.Defects[0].Floating = (int)v.Value;
                                break;
                            case 8:
                                values.Defects[0].Pd = (int)v.Value;
                                break;
                            case 9:
                                values.Defects[1].Noise = (int)v.Value;
                                break;
                            case 10:
                                values.Defects[1].Corona = (int)v.Value;
                                break;
                            case 11:
                                values.Defects[1].Floating = (int)v.Value;
                                break;
                            case 12:
                                values.Defects[1].Pd = (int)v.Value;
                                break;
                            case 13:
                                values.Defects[2].Noise = (int)v.Value;
                                break;
                            case 14:
                                values.Defects[2].Corona = (int)v.Value;
                                break;
                            case 15:
                                values.Defects[2].Floating = (int)v.Value;
                                break;
                            case 16:
                                values.Defects[2].Pd = (int)v.Value;
                                break;
                            case 17:
                                // Any positive reading counts as synchronised.
                                values.Sync = v.Value>0;
                                break;

                            case 18:
                                values.MaxLF = v.Value;
                                break;

                            case 19:
                                values.MaxHF = v.Value;
                                break;

                            case 20:
                                values.MaxUHF = v.Value;
                                break;

                            case 21:
                                values.GainLF = v.Value;
                                break;

                            case 22:
                                values.GainHF = v.Value;
                                break;

                            case 23:
                                values.GainUHF = v.Value;
                                break;
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Runs on the main thread; chooses between a full refresh, a periodic animation restart,
        /// or stopping the interval timer.
        /// </summary>
        void UpdateValues()
        {
            try
            {
                Title = Translate.Get("Refreshed") + _selectedDevice.Updated;
                // Clearing the flag first means a later event triggers a full refresh only if the
                // flag is raised again.
                if (values.HasChanges)
                {
                    values.HasChanges = false;
                    labelAC.Text = values.AmpLF.ToString();
                    labelHF.Text = values.AmpHF.ToString();
                    labelUHF.Text = values.AmpUHF.ToString();
                    labelC.Text = values.Temperature.ToString();
                    
                    if (values.Sync)
                    {
                        sync.Text = "N";
                        sync.TextColor = Color.Green;
                    }
                    else
                    {
                        sync.Text = "G";
                        sync.TextColor = Color.Red;
                    }
                    // Each invalidation triggers its canvas's paint handler, which reads the
                    // freshly synced values.
                    c0.InvalidateSurface();
                    c1.InvalidateSurface();
                    c2.InvalidateSurface();
                    temperature.InvalidateSurface();
                    battery.InvalidateSurface();
                    AnimationLoop();
                    loopInterval.Restart();
                }
                else if (values.Defects.Any(d=>d.Any))
                {
                    // With defects but no new data, a new animation starts only when over a second
                    // has passed since the last start and the previous two-second run has
                    // finished.
                    if (loopInterval.Elapsed.TotalSeconds > 1 && !stopwatch.IsRunning)
                    {
                        AnimationLoop();
                        loopInterval.Restart();
                    }
                }
                else
                {
                    // Nothing to animate, so the interval timer freezes; a later full refresh
                    // restarts it.
                    loopInterval.Stop();
                }
            }
            catch { }
        }
        /// <summary>
        /// Animates on the main thread: each await resumes there, so radius and the cable canvas
        /// are touched only from that thread.
        /// </summary>
        async void AnimationLoop()
        {
            try
            {
                stopwatch.Restart();
                while (stopwatch.Elapsed.TotalSeconds < 2)
                {
                    // Linear shrink over two seconds, e.g. at 0.5 s radius = 25 - 0.5 / 2 * 25 =
                    // 18.75; the last pass runs just before 2 s, so radius ends near zero rather
                    // than at it.
                    radius = MAXRAD - ScaleValue(stopwatch.Elapsed.TotalSeconds, 0, 2, 0, MAXRAD);
                    cable.InvalidateSurface();
                    // 40 ms per frame gives about 25 redraws per second, roughly 50 frames per
                    // animation.
                    await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(0.04));
                }
                // Stopping clears IsRunning, which UpdateValues checks before starting another
                // animation.
                stopwatch.Stop();
            }
            catch { }
        }






        /// <summary>
        /// The three level canvases share DrawLevels and differ only by the index passed.
        /// </summary>
        void OnPainting0(object sender, SKPaintSurfaceEventArgs e)
        {
            DrawLevels(e, sender as SKCanvasView, 0);
        }
        void OnPainting1(object sender, SKPaintSurfaceEventArgs e)
        {
            DrawLevels(e, sender as SKCanvasView, 1);
        }

        void OnPainting2(object sender, SKPaintSurfaceEventArgs e)
        {
            DrawLevels(e, sender as SKCanvasView, 2);
        }

        void OnPaintingBattery(object sender, SKPaintSurfaceEventArgs e)
        {
            try
            {
                if (sender is SKCanvasView view)
                {
                    var h = view.CanvasSize.Height;
                    var w = view.CanvasSize.Width;
                    // Padding is 5% of the mean side, e.g. a 100 x 200 canvas gives padding 7.5
                    // and capHeight 22.5.
                    var wh = (w + h) / 2;



                    var padding = wh * 0.05f;
                    var capHeight = padding * 3;

                    var canvas = e.Surface.Canvas;
                    canvas.Clear(SKColors.White);

                    // Battery 50 maps to 15.5 and the cast picks colour 15 of 0 to 31;
                    // out-of-range battery values are clamped by ScaleValue so the index stays in
                    // range.
                    SKColor color = _palette[(int)ScaleValue(values.Battery, 0, 100, 0, _palette.Length - 1)];
                    // Fill height grows from the bottom up to h - capHeight at 100 percent, so a
                    // full battery reaches the cap.
                    var vh = (float)ScaleValue(values.Battery, 0, 100, 0, h - capHeight);

                    //Volume
                    canvas.DrawRoundRect(new SKRect(padding, h - vh, w - padding, h - padding), 10, 10, new SKPaint() { Style = SKPaintStyle.Fill, Color = color, IsAntialias = true });
                    //Body
                    canvas.DrawRoundRect(new SKRect(10, capHeight, w - padding, h - padding), 10, 10, new SKPaint() { Style = SKPaintStyle.Stroke, Color = new SKColor(9, 112, 166), IsAntialias = true, StrokeWidth = 20 });
                    //Cap
                    canvas.DrawRoundRect(new SKRect(w / 2 - w / 5, padding, w / 2 + w / 5, capHeight + 2.5f), 5, 5, new SKPaint() { Style = SKPaintStyle.Fill, Color = new SKColor(9, 112, 166), IsAntialias = true });




                }
            }
            catch { }
        }

        void OnPaintingTemperature(object sender, SKPaintSurfaceEventArgs e)
        {
            try
            {

                if (sender is SKCanvasView view)
                {

                    var canvas = e.Surface.Canvas;
                    canvas.Clear(SKColors.White);
                    // Temperature is clamped to 0 to 80 before indexing the 32-colour Jet palette.
                    SKColor color = _paletteJet[(int)ScaleValue(values.Temperature, 0, 80, 0, _paletteJet.Length - 1)];

                    var h = view.CanvasSize.Height;
                    var w = view.CanvasSize.Width;

                    var wh = (w + h) / 2;


                    var padding = wh * 0.05f;



                    // Fill height is proportional to temperature, e.g. 40 degrees on a 200 high
                    // canvas with padding 7.5 gives 96.25.
                    var ph = (float)ScaleValue(values.Temperature, 0, 80, 0, h - padding);
                    //Volume
                    canvas.DrawRoundRect(new SKRect(10, h - ph, w - padding, h - padding), 10, 10, new SKPaint() { Style = SKPaintStyle.Fill, Color = color, IsAntialias = true });
                    //Body
                    canvas.DrawRoundRect(new SKRect(10, 10, w - padding, h - padding), 10, 10, new SKPaint() { Style = SKPaintStyle.Stroke, Color = new SKColor(9, 112, 166), IsAntialias = true, StrokeWidth = 5 });


                    // Marker line for CMaxTemperature; the extra 2 lifts it so that at zero the
                    // 2-pixel bar still ends at the bottom edge.
                    var cmaxY = h - (float)(ScaleValue(values.CMaxTemperature, 0, 80, 0, h) + 2);
                    canvas.DrawRoundRect(new SKRect(10, cmaxY, (w - padding), cmaxY + 2), 15, 15, new SKPaint() { Style = SKPaintStyle.Fill, Color = SKColors.DodgerBlue });


                    canvas.DrawRect(new SKRect(0, 0, w, h), new SKPaint() { Style = SKPaintStyle.Stroke, Color = SKColors.Gray, IsAntialias = true, StrokeWidth = 1 });
                }
            }
            catch { }
        }

        /// <summary>
        /// Draws a cable cross-section as a half disk centred on the bottom edge, split into three
        /// 60-degree sectors that carry the markers of the three defect groups.
        /// </summary>
        void OnPaintingCable(object sender, SKPaintSurfaceEventArgs e)
        {
            try
            {
                if (sender is SKCanvasView view)
                {


                    var h = view.CanvasSize.Height;
                    var w = view.CanvasSize.Width;


                    var canvas = e.Surface.Canvas;
                    canvas.Clear(SKColors.White);

                    // Radius is half the smaller side, so the half disk fits the canvas width and
                    // height.
                    var r = Math.Min(h, w) / 2;
                    var cx = w / 2;
                    var cy = h;

                    // Drawing larger circles before smaller ones leaves rings: black 0.875 to 1,
                    // gray 0.85 to 0.875, gold 0.825 to 0.85, dark gray 0.5 to 0.825, black 0.475
                    // to 0.5, and a gold core.
                    canvas.DrawCircle(cx, cy, r, new SKPaint() { Style = SKPaintStyle.Fill, Color = SKColors.Black, IsAntialias = true });
                    canvas.DrawCircle(cx, cy, 0.8f * r, new SKPaint() { Style = SKPaintStyle.Fill, Color = SKColors.Gray, IsAntialias = true });
                    canvas.DrawCircle(cx, cy, 0.875f * r, new SKPaint() { Style = SKPaintStyle.Fill, Color = SKColors.Gray, IsAntialias = true });
                    canvas.DrawCircle(cx, cy, 0.85f * r, new SKPaint() { Style = SKPaintStyle.Fill, Color = SKColors.Gold, IsAntialias = true });
                    canvas.DrawCircle(cx, cy, 0.825f * r, new SKPaint() { Style = SKPaintStyle.Fill, Color = SKColors.DarkGray, IsAntialias = true });
                    canvas.DrawCircle(cx, cy, 0.5f * r, new SKPaint() { Style = SKPaintStyle.Fill, Color = SKColors.Black, IsAntialias = true });
                    canvas.DrawCircle(cx, cy, 0.475f * r, new SKPaint() { Style = SKPaintStyle.Fill, Color = SKColors.Gold, IsAntialias = true });

                    // Points at +30 and -30 degrees from vertical; with the lines from the centre
                    // they bound the left, middle and right sectors.
                    var p1 = GetCirclePoint(cx, cy, r, 30);
                    var p2 = GetCirclePoint(cx, cy, r, -30);

                    canvas.DrawLine(cx, cy, (float)p2.X, (float)p2.Y, new SKPaint() { Style = SKPaintStyle.Stroke, Color = SKColors.Blue, IsAntialias = true, StrokeWidth = 2 });
                    canvas.DrawLine(cx, cy, (float)p1.X, (float)p1.Y, new SKPaint() { Style = SKPaintStyle.Stroke, Color = SKColors.Blue, IsAntialias = true, StrokeWidth = 2 });
                    canvas.DrawLine(w / 3, 0, (float)p2.X, (float)p2.Y, new SKPaint() { Style = SKPaintStyle.Stroke, Color = SKColors.Blue, IsAntialias = true, StrokeWidth = 2 });
                    canvas.DrawLine((w - w / 3), 0, (float)p1.X, (float)p1.Y, new SKPaint() { Style = SKPaintStyle.Stroke, Color = SKColors.Blue, IsAntialias = true, StrokeWidth = 2 });
                    canvas.DrawLine(w - w / 3, 0, w / 3, 0, new SKPaint() { Style = SKPaintStyle.Stroke, Color = SKColors.Blue, StrokeWidth = 3 });

                    // Defect groups 0, 1 and 2 go to the sectors -90 to -30, -30 to 30 and 30 to
                    // 90, each using its band's amplitude as marker opacity.
                    if (values.Defects[0].Any)
                    {
                        DrawDefects(values.Defects[0], -90, -30, cx, cy, r, canvas, values.AmpLF);
                    }

                    if (values.Defects[1].Any)
                    {
                        DrawDefects(values.Defects[1], -30, 30, cx, cy, r, canvas, values.AmpHF);
                    }

                    if (values.Defects[2].Any)
                    {
                        DrawDefects(values.Defects[2], 30, 90, cx, cy, r, canvas, values.AmpUHF);
                    }
                }
            }
            catch { }

        }

        /// <summary>
        /// Places each defect kind on its own radial band: corona just outside the cable at 1.025
        /// r, noise further out at 1.3 r with wider jitter, floating at 0.8 r and Pd at 0.65 r.
        /// </summary>
        void DrawDefects(PDTParameters.PDDefect defect ,double aFrom, double aTo, double cx, double cy, double r, SKCanvas canvas,double amp)
        {
            if (defect.Corona > 0)
            { 
                DrawDefect(defect.Corona, aFrom, aTo, cx, cy, r + 0.025f*r, canvas, r*0.025f, amp);
            }
            if (defect.Noise > 0)
            {
                DrawDefect(defect.Noise, aFrom, aTo, cx, cy, r + 0.3 * r, canvas, r * 0.1, amp);
            }
            if (defect.Floating > 0)
            {
                DrawDefect(defect.Floating, aFrom, aTo, cx, cy, r - 0.2 * r, canvas, r * 0.025f, amp);
            }
            if (defect.Pd > 0)
            {
                DrawDefect(defect.Pd, aFrom, aTo, cx, cy, r*0.65, canvas, r * 0.1, amp);
            }
        }

        /// <summary>
        /// Spreads markers evenly over the sector at one radius, with the marker count proportional
        /// to the defect value.
        /// </summary>
        void DrawDefect(int value, double aFrom, double aTo, double cx, double cy, double r, SKCanvas canvas, double dr,double amp)
        {

            // Value 0 to 100 maps to 0 to 30 markers, e.g. 50 gives 15.
            double count = ScaleValue(value, 0, 100, 0,3 * 10);
            // A 5-degree margin on each side keeps markers off the sector lines, e.g. -90 to -30
            // becomes -85 to -35.
            aFrom += 5;
            aTo -= 5;
            var da = Math.Abs(aTo - aFrom) / count;


            
            // With value 50 the step is 50 / 15 = 3.33 degrees, giving 15 markers from -85; a
            // small value such as 1 gives count 0.3 and a step wider than the sector, so one
            // marker is drawn at the start angle.
            for (double a = aFrom; a < aTo; a += da)
            {
                // Uniform jitter in plus or minus dr / 2 along the radius, fresh on every repaint.
                var d = ScaleValue(rnd.NextDouble(), 0, 1, -dr/2, dr/2);
                var p = GetCirclePoint(cx, cy, r+d, a);
                DrawPD(p, canvas, amp);
            }
        }



        /// <summary>
        /// Builds a four-pointed star inside an r by r box centred on (cx, cy): the tips lie at the
        /// box's edge midpoints and the inner corners on a square from 0.4 r to 0.6 r.
        /// </summary>
        static SKPoint[] GetStar(double cx,double cy, double r)
        {
            var x0 = 0f;
            var y0 =(float)r/2.5f;
            var y1 = y0*1.25f;
            var y2 = y0 * 1.5f;
            var y3 = y0 * 2.5f;
            var cxf = (float) cx-y3/2;
            var cyf = (float)cy - y3 / 2;
            // Points alternate tip and inner corner going round, so joining them in order outlines
            // the star.
            var path = new SKPoint[]{ 
                new SKPoint(x0+cxf, y1+cyf),
                new SKPoint(y0 + cxf, y0 + cyf),
                new SKPoint(y1 + cxf, x0 + cyf),
                new SKPoint(y2 + cxf, y0 + cyf ),
                new SKPoint(y3 + cxf, y1 + cyf),
                new SKPoint(y2 + cxf, y2 + cyf),
                new SKPoint(y1 + cxf, y3 + cyf),
                new SKPoint(y0 + cxf, y2 + cyf) };
            return path;
        }

        /// <summary>
        /// Draws one red star marker whose size follows the animated radius and whose opacity
        /// follows the band amplitude.
        /// </summary>
        void DrawPD(Point p, SKCanvas canvas, double amp)
        {
            // Amplitude 0 to 50 maps to alpha 20 to 255, e.g. 25 gives 137.5, cast to 137; a
            // minimum of 20 keeps weak markers faintly visible.
            var alpha = (byte)ScaleValue(amp, 0, 50, 20, 255);
            var path = new SKPath();
            // Star width is 2 * radius, so markers shrink from 50 pixels to nearly nothing during
            // each animation.
            var star = GetStar(p.X, p.Y, radius*2);
            for (int i = 0 ;i < star.Length;i++)
            {
                if (i == 0)
                {
                    path.MoveTo(star[i]);
                }
                else
                { 
                    path .LineTo(star[i]);
                }
            }
            path.Close();

            canvas.DrawPath(path, new SKPaint { IsAntialias = true, Style = SKPaintStyle.Fill, Color = new SKColor(0xFF, 0x00, 0x00, alpha) });

        }

        /// <summary>
        /// Maps value linearly from min..max to minScale..maxScale and clamps, e.g. 150 on 0..100
        /// returns maxScale and 25 on 0..100 to 0..200 returns 50.
        /// </summary>
        static double ScaleValue(double value, double min, double max, double minScale, double maxScale)
        {
            // Inputs outside the source range clamp before any division.
            if(value<min)
            {
                return minScale;
            }

            if (value > max)
            {
                return maxScale;
            }

            var result = minScale + ((value - min) / (max - min)) * (maxScale - minScale);
            // A zero-width source range gives NaN or infinity, e.g. value 5 on 5..5, and yields
            // minScale.
            if (Double.IsNaN(result) || Double.IsInfinity(result))
            {
                return minScale;
            }
            if (result < minScale)
            {
                return minScale;
            }
            if(result> maxScale)
            {
                return maxScale;
            }
            return result;

        }
        /// <summary>
        /// Traffic-light colour for a level bar: red above the maximum, yellow above the average,
        /// otherwise green.
        /// </summary>
        SKColor GetColor(int index)
        {
            var value = values[index];
            double average = 0;
            double maxvalue = 0;
            // Index 0 uses 18 and 28, indices 1 and 2 use 23 and 44, e.g. 30 on index 0 is red, 20
            // yellow and 18 green; other indices keep both limits at 0, so any positive value is
            // red.
            switch (index)
            {
                case 0:
                    average = 18;
                    maxvalue = 28;
                    break;
                case 1:
                case 2:
                    average = 23;
                    maxvalue = 44;
                    break;
            }
            if (value > maxvalue)
            {
                return SKColors.Red;
            }
            else if (value > average)
            {
                return SKColors.Yellow;
            }
            else
            {
                return SKColors.Green;
            }

        }

        /// <summary>
        /// Angle is in degrees measured from straight up and turns clockwise because screen y grows
        /// downward, e.g. 30 gives (x0 + 0.5 r, y0 - 0.866 r).
        /// </summary>
        static Point GetCirclePoint(double x0, double y0, double r, double angle)
        {
            var x = x0 + r * Math.Cos((-90 + angle) * Math.PI / 180);
            var y = y0 + r * Math.Sin((-90 + angle) * Math.PI / 180);
            return new Point(x, y);
        }
        /// <summary>
        /// Draws one level bar with its gain marker and CMax line; the index selects which reading,
        /// maximum, gain and CMax come from values.
        /// </summary>
        void DrawLevels(SKPaintSurfaceEventArgs e, SKCanvasView view, int index)
        {
            try
            {

                var canvas = e.Surface.Canvas;
                canvas.Clear(SKColors.White);
                // Colour depends on the current value through GetColor's thresholds.
                SKPaint valuePaint = new SKPaint { IsAntialias = true, Style = SKPaintStyle.Fill, Color = GetColor(index) };


                var h = view.CanvasSize.Height;
                var w = view.CanvasSize.Width;


                
                // The bar scale comes from the device's own maximum reading, so the same value
                // draws taller when the maximum is lower.
                var gain = values.GetGain(index);
                var max = values.GetMax(index);
                var value = values[index];

                //VALUE
                var t = h - (float)ScaleValue(value, 0, max, 0, h);
                // Bar rises from the bottom to h - value / max * h, e.g. h 200, max 100 and value
                // 25 give a top of 150.
                canvas.DrawRoundRect(new SKRect(2, t, w - 2, h), 15, 15, valuePaint);

                //GAIN
                var x = (float)ScaleValue(gain, 1, 66, 0, w);
                // Gain 1 to 66 maps across the width, e.g. 33.5 sits at w / 2; the marker is a tab
                // 1/20 of the width and height on the bottom edge.
                var px = w / 20f;
                var py = h / 20f;
                canvas.DrawRoundRect(new SKRect(x - px / 2, h - py, x + px / 2, h), 15, 15, new SKPaint() { Style = SKPaintStyle.Fill, Color = SKColors.DodgerBlue });

                //CMAX
                value = values.GetCMax(index);
                // The extra 2 keeps the 2-pixel CMax line inside the canvas when CMax is zero.
                t = h - (float)(ScaleValue(value, 0, max, 0, h) + 2);
                var vLF = new SKPaint() { Style = SKPaintStyle.Fill, Color = SKColors.DodgerBlue };
                canvas.DrawRoundRect(new SKRect(2, t, w - 2, t + 2), 15, 15, vLF);


                canvas.DrawRect(new SKRect(0, 0, w, h),new SKPaint{ Style = SKPaintStyle.Stroke, Color = SKColors.Gray, IsAntialias = true, StrokeWidth = 1 });
           
            }
            catch { }
        }

        /// <summary>
        /// Opens the detail page for the same device with this page's current title; navigation
        /// errors are shown through BlePageHelper.OutError.
        /// </summary>
        async void Details_Clicked(object sender, EventArgs e)
        {
           
            try
            {
                await Navigation.PushAsync(new SignalPage(_selectedDevice) { Title = this.Title });
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }

        /// <summary>
        /// Captures and saves the screen through the Screenshot plugin; failures are reported like
        /// the other page actions.
        /// </summary>
        async void Screenshot_Clicked(object sender, EventArgs e)
        {
            try
            {
                var screenshot = await Plugin.Screenshot.CrossScreenshot.Current.CaptureAndSaveAsync();
                
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }

        }
    }
}
