/*
 * Shows a rotatable 3D phase-resolved plot by rasterizing a scene on the CPU into a bitmap and
 * drawing that bitmap onto a GL canvas. Start launches a background thread that repeatedly pulls
 * data from the view model's buffer, renders the scene under _lock into BufferedBitmap and points
 * Bitmap at its pixels. It then asks the main thread to repaint and to move the overlay labels.
 * OnPaintingCanvas creates the half-resolution buffers on first paint and scales Bitmap up to the
 * full canvas. Append feeds measurement items in after choosing fixed or automatic amplitude
 * limits from the settings that Start reads. Touch drags rotate the camera, and a double tap
 * resets it.
 */
using JalvaRel.BLE;
using JalvaRel.Data;
using JalvaRel.Engine;
using JalvaRel.Engine.Abstractions;
using JalvaRel.Engine.Algorithms;
using JalvaRel.Engine.Components;
using JalvaRel.Engine.Math;
using JalvaRel.Engine.Prps;
using JalvaRel.PdExpert;
using JalvaRel.SharedControls;
using PDUnit.Online;
using PDUnit.ViewModels;
using PrpsDX.ViewModels;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TouchTracking;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = JalvaRel.Engine.Math.Color;
using Colors = JalvaRel.Engine.Math.Colors;
using Device = JalvaRel.Engine.Components.Device;
using Math = System.Math;
using Thread = System.Threading.Thread;
using ThreadPriority = System.Threading.ThreadPriority;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SimplePrpsView : ContentView, IPRPSControl
    {
        SKPoint StartPoint;
        AppSettings _appSettings;
        const int DELAY = 66;

        public Stopwatch DoubleTapWatch { get; } = new Stopwatch();


        public bool CanRotate { get; private set; } = true;

        /// <summary>
        /// Pivot passed to CameraController.Rotate for every drag rotation.
        /// </summary>
        public Vector3 RotationCenter { get; } = new Vector3(0f, 5f, 5f);

        /// <summary>
        /// The buffer and flags are set once here; Start, Append and the render loop all share this
        /// single view model.
        /// </summary>
        public PRPSControlViewModel ViewModel { get; } = new PRPSControlViewModel(Colors.White, new ColorMap(256, 256))
        {
            Buffer = new PRPSBufferOnline(100, 64) { Seconds = 2 },
            MinClip = true,
            UseAsyncPrpd = true
        };
        /// <summary>
        /// Restarted by each Append; OnPaintingCanvas clears the buffer once 2000 ms pass with no
        /// new data.
        /// </summary>
        Stopwatch AppendWatch { get; } = new Stopwatch();
        /// <summary>
        /// Id of the touch that is driving rotation, or -1 when no touch is down; moves from any
        /// other touch are ignored.
        /// </summary>
        long touchId = -1;
        public const float MAX_AUTO_UHF = -65f;
        public const float MAX_AUTO_HF = 5f;
        public const float MAX_AUTO_AE = 2f;
        public const float MAX_AUTO_TEV = 5f;
        public const float MAX_AUTO_AA = 5f;
        /// <summary>
        /// Guards Bitmap, the scene render and the buffer append, which are shared by the render
        /// thread, FullRedraw's thread-pool task and the paint handler.
        /// </summary>
        readonly object _lock = new object();
        readonly object _renderLock = new object();

        public SimplePrpsView()
        {
            InitializeComponent();

            // The controller rotates the scene camera in place; a double tap replaces it after the
            // camera is reset.
            Controller = new CameraController(this, ViewModel.Scene.Camera);

            // Creates one label per scene text and keeps it in the text's Tag so RenderText can
            // find and move it later.
            ViewModel.Scene.Text.ForEach(prms =>
            {
                var label = new Label { TextColor = Xamarin.Forms.Color.White };
                prms.Value.Tag = label;
                label.FontSize = 8;
                TextCanvas.Children.Add(label);
            });

            ViewModel.Buffer.Prpd.CheckForcedMinMax = true;
            ViewModel.ExternalPrpdCallback = ExternalPrpdCallback;
            // Started here, so a press within 300 ms of construction already counts as a double
            // tap.
            DoubleTapWatch.Restart();
        }

        public bool IsFreezed { get; private set; }
        public bool SupressFreeze { get; set; }
        /// <summary>
        /// Syncs freezing with the reader's single-shot stage. Completed stops AppendWatch so the
        /// 2-second auto-clear cannot erase the result, and sets the freeze. Stop halts the view
        /// model's redraw watch and empties the buffer, leaving IsFreezed as it was. Any other
        /// stage, or a reader without single mode, unfreezes. All exceptions are swallowed.
        /// </summary>
        public void ResetMeasurementModeState()
        {
            try
            {
                try
                {
                    if (DataModel.DeviceController.Current?.Reader != null && DataModel.DeviceController.Current.Reader.CanUseSingleMode)
                    {

                        if (DataModel.DeviceController.Current.Reader.SingleModeStage == SingleModeStage.Completed)
                        {
                            AppendWatch.Stop();
                            IsFreezed = true;
                        }
                        else if (DataModel.DeviceController.Current.Reader.SingleModeStage == SingleModeStage.Stop)
                        {
                            ViewModel.PrpdRedrawWatch.Stop();
                            Clear();
                        }
                        else
                        {
                            IsFreezed = false;
                        }
                    }
                    else
                    {
                        IsFreezed = false;
                    }
                }
                finally
                {
                    // Runs even if the checks throw, so the camera is always flagged dirty and the
                    // next render redraws.
                    ViewModel.Scene.Camera.IsDirty = true;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Builds the view model's PRPD from the device's current matrix. Only cells greater than
        /// zero are copied, and MaxCount ends up as the largest copied count. Any exception,
        /// including a missing device, returns null.
        /// </summary>
        PRPDBufferOnlineItem ExternalPrpdCallback(bool bipolar)
        {
            try
            {
                if (bipolar)
                {
                    var prpd = DataModel.DeviceController.Current.GetCurrentPrpd();
                    // Bipolar mode needs a range symmetric about zero. For example, Min -2 and Max
                    // 10 give -10..10.
                    var newMax = (float)Math.Max(Math.Abs(prpd.Min), Math.Abs(prpd.Max));
                    var newMin = -newMax;

                    var bipolarPrpd = new PRPDBufferOnlineItem(prpd.Matrix.GetLength(0),
                        prpd.Matrix.GetLength(1),
                        newMin, newMax);
                    var targetRow = 0;
                    var lastRow = bipolarPrpd.MY - 1;
                    for (int x = 0; x < bipolarPrpd.MX; x++)
                    {
                        for (int y = 0; y < bipolarPrpd.MY; y++)
                        {
                            if (prpd.Matrix[x, y] > 0)
                            {
                                // Maps a row to its amplitude in the source range, then to a row
                                // in the symmetric range. With 64 rows, Min -2 and Max 10: row 0
                                // is -2, which becomes (−2+10)/20·63 = 25.2, rounded to 25. Row 63
                                // stays at 63. When two rows land on the same target, the later
                                // one overwrites.
                                targetRow = (int)Math.Round(ScaleF(ScaleF(y, 0, lastRow, (float)prpd.Min, (float)prpd.Max), newMin, newMax, 0, lastRow));
                                bipolarPrpd.PRPD[x, targetRow] = (ushort)prpd.Matrix[x, y];
                                bipolarPrpd.MaxCount = Math.Max(bipolarPrpd.MaxCount, bipolarPrpd.PRPD[x, targetRow]);
                            }
                        }
                    }
                    return bipolarPrpd;
                }
                else
                {
                    var prpd = DataModel.DeviceController.Current.GetCurrentPrpd();
                    var prpdItem = new PRPDBufferOnlineItem(prpd.Matrix.GetLength(0), prpd.Matrix.GetLength(1),
                        (float)prpd.Min, (float)prpd.Max);

                    for (int x = 0; x < prpdItem.MX; x++)
                    {
                        for (int y = 0; y < prpdItem.MY; y++)
                        {
                            if (prpd.Matrix[x, y] > 0)
                            {
                                // Unipolar mode keeps the source range, so the cells copy over row
                                // for row.
                                prpdItem.PRPD[x, y] = (ushort)prpd.Matrix[x, y];
                                prpdItem.MaxCount = Math.Max(prpdItem.MaxCount, prpdItem.PRPD[x, y]);
                            }
                        }
                    }
                    return prpdItem;
                }
            }
            catch
            {
                return null;
            }
        }

        public bool IsBipolar
        {
            get { return ViewModel.Type == PrpsDX.ViewModels.PrpsType.Bipolar; }
            set { ViewModel.Type = value ? PrpsType.Bipolar : PrpsType.Unipolar; }
        }

        /// <summary>
        /// Linear map from [min,max] to [minScale,maxScale]. For example, ScaleF(5, 0, 10, 0, 100)
        /// is 50.
        /// </summary>
        static float ScaleF(float value, float min, float max, float minScale, float maxScale)
        {
            return minScale + (value - min) / (max - min) * (maxScale - minScale);
        }
        static double DoubleScale(double value, double min, double max, double minScale, double maxScale)
        {
            return minScale + (value - min) / (max - min) * (maxScale - minScale);
        }

        /// <summary>
        /// Places each label by scaling its text's 2D pixel position from BufferedBitmap size to
        /// TextCanvas size. This does nothing before the first paint has created BufferedBitmap.
        /// </summary>
        void RenderText()
        {
            try
            {
                if (BufferedBitmap == null) return;
                foreach (var text in ViewModel.Scene.Text)
                {
                    var label = text.Value.Tag as Label;
                    if (label != null)
                    {
                        // Text and margin are assigned only when they differ, so unchanged labels
                        // are left untouched on each frame.
                        if (label.Text != text.Value.Text)
                        {
                            label.Text = text.Value.Text;
                        }

                        var margin = label.Margin;
                        var left = (int)DoubleScale(text.Value.Position2D.X, 0, BufferedBitmap.PixelWidth, 0, TextCanvas.Width);
                        var top = (int)DoubleScale(text.Value.Position2D.Y, 0, BufferedBitmap.PixelHeight, 0, TextCanvas.Height);

                        if ((int)margin.Left != left || (int)margin.Top != top)
                        {
                            label.Margin = new Thickness(left, top, 0, 0);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        bool CanMove { get; set; }
        async void OnTouchEffectAction(object sender, TouchActionEventArgs args)
        {
            var curr = args.Location;
            // Converts touch coordinates from view units into canvas pixels, which is the unit
            // StartPoint and the rotation vectors use.
            var currpoint = new SKPoint((float)(prpsSurface.CanvasSize.Width * curr.X / prpsSurface.Width),
                 (float)(prpsSurface.CanvasSize.Height * curr.Y / prpsSurface.Height));
            switch (args.Type)
            {

                case TouchActionType.Pressed:
                    touchId = args.Id;
                    StartPoint = currpoint;
                    CanMove = true;
                    // Two presses within 300 ms reset the camera, redraw at once, move the labels
                    // and replace the controller.
                    if (DoubleTapWatch.ElapsedMilliseconds < 300)
                    {
                        ViewModel.ResetCamera();
                        await FullRedraw();
                        RenderText();
                        Controller = new CameraController(this, ViewModel.Scene.Camera);
                    }
                    DoubleTapWatch.Restart();
                    break;
                case TouchActionType.Moved:
                    if (touchId == args.Id)
                    {
                        if (CanMove)
                        {
                            // These vectors pair the current X with the previous Y and the
                            // previous X with the current Y, and both are divided by ScaleFactor
                            // before being handed to Rotate.
                            var currnormpoint = new Vector2(currpoint.X / ScaleFactor, StartPoint.Y / ScaleFactor);
                            var lastnormpoint = new Vector2(StartPoint.X / ScaleFactor, currpoint.Y / ScaleFactor);
                            // While an earlier rotation is still awaiting its redraw, the move is
                            // skipped but StartPoint still advances.
                            if (CanRotate)
                            {
                                Rotate(currnormpoint, lastnormpoint, currpoint);
                                RenderText();
                            }
                        }
                        // Each move becomes the starting point for the next one, so every rotation
                        // uses only the step since the last move.
                        StartPoint = currpoint;
                    }

                    break;
                case TouchActionType.Released:
                case TouchActionType.Cancelled:
                    touchId = -1;
                    CanMove = false;
                    break;
            }
        }

        /// <summary>
        /// Blocks overlapping rotations until the full redraw finishes. The finally block puts the
        /// drag point back and reopens rotation even if the redraw fails.
        /// </summary>
        public async void Rotate(Vector2 a, Vector2 b, SKPoint start)
        {
            try
            {
                CanRotate = false;
                Controller.Rotate(a, b, RotationCenter, true);
                await FullRedraw();
            }
            finally
            {
                StartPoint = start;
                CanRotate = true;
            }
        }
        /// <summary>
        /// Marks the camera and scene dirty so nothing is skipped, renders on the thread pool and
        /// then requests a repaint. Errors are swallowed.
        /// </summary>
        public async Task FullRedraw()
        {
            try
            {
                ViewModel.Scene.Camera.IsDirty = true;
                ViewModel.Scene.MakeDirty();
                await Task.Run(() => RenderScene(ViewModel.Scene));
                prpsSurface.InvalidateSurface();
            }
            catch
            {
            }
        }

        CameraController Controller { get; set; }

        internal bool IsRendering { get; private set; }
        public Thread ActiveThread { get; set; }
        /// <summary>
        /// Calls Stop first so that only the newest loop thread keeps running. This needs a current
        /// device reader, since its settings drive SetFixedScale.
        /// </summary>
        public void Start()
        {
            Stop();
            _appSettings = DataModel.DeviceController.Current.Reader.CurrentAppSettings;
            IsRendering = false;
            IsActive = true;
            ActiveThread = new Thread(LoopAsync) { IsBackground = true, Priority = ThreadPriority.AboveNormal };
            ActiveThread.Start();
            ViewModel.Scene.Camera.IsDirty = true;
        }

        /// <summary>
        /// Clearing IsActive lets the loop thread exit after its current pass. Disposing Bitmap
        /// pauses RenderThread until the next paint rebuilds it.
        /// </summary>
        public void Stop()
        {
            ActiveThread = null;
            _appSettings = null;
            IsActive = false;
            Bitmap?.Dispose();
            Bitmap = null;
        }
        /// <summary>
        /// Renders about every 50 ms plus the render time, until IsActive turns false. Errors are
        /// caught on each pass so one bad frame does not end the loop.
        /// </summary>
        void LoopAsync()
        {
            try
            {

                ViewModel.Scene.Camera.IsDirty = true;
                while (IsActive)
                {
                    try
                    {
                        ForceRender();
                        Thread.Sleep(50);
                    }
                    catch
                    {

                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// IsRendering stays true until OnPaintingCanvas's finally block resets it. The label
        /// update is posted to the main thread because it touches Xamarin.Forms views.
        /// </summary>
        public void ForceRender()
        {
            IsRendering = true;
            RenderThread();

            if (IsActive)
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => { prpsSurface.InvalidateSurface(); RenderText(); });
        }

        /// <summary>
        /// Does nothing until the first paint has created Bitmap.
        /// </summary>
        void RenderThread()
        {
            if (Bitmap != null)
                lock (_lock)
                {
                    // SupressFreeze is a one-shot request: it appends Buffer.Get(Type, 1000) with
                    // false once, even while frozen, and then clears itself.
                    if (SupressFreeze)
                    {
                        SupressFreeze = false;
                        ViewModel.Append(ViewModel.Buffer.Get(ViewModel.Type, 1000), false);
                    }
                    else if (!IsFreezed)
                    { ViewModel.Append(ViewModel.Buffer.Get(ViewModel.Type), true); }

                    RenderScene(ViewModel.Scene);
                    Present(Bitmap);
                }
        }
        /// <summary>
        /// Hands BufferedBitmap's back buffer to SKBitmap.SetPixels, so Bitmap draws from the
        /// pixels RenderScene has just produced.
        /// </summary>
        unsafe void Present(SKBitmap bitmap)
        {
            try
            {
                if (BufferedBitmap == null) return;

                fixed (byte* ptr = BufferedBitmap.BackBuffer)
                {
                    var data = (IntPtr)ptr;
                    bitmap.SetPixels(data);
                }
            }
            catch
            {
            }
        }

        public bool IsActive { get; private set; }


        /// <summary>
        /// Fixed settings turn off automatic range checking and force the configured limits.
        /// Otherwise the defaults from GetAutoMax apply. Under ACRoot, ACO_dBAE uses Min1/Max1 and
        /// ACO_mV uses Min/Max. Any other type there leaves the scale unchanged.
        /// </summary>
        void SetFixedScale(MeasurementType type, DeviceActionType action)
        {
            // Fixed limits set CheckForcedMinMax to false; automatic limits from SetDtnamic set it
            // back to true. _appSettings comes from Start, and Append's catch absorbs any
            // exception thrown here.
            var buffer = ViewModel.Buffer.Prpd;
            switch (action)
            {
                case DeviceActionType.ACRoot:
                    if (type == MeasurementType.ACO_dBAE)
                    {
                        if (_appSettings.Ac.Scale.Fixed)
                        {
                            buffer.CheckForcedMinMax = false;
                            buffer.ForcedMin = (float)_appSettings.Ac.Scale.Min1;
                            buffer.ForcedMax = (float)_appSettings.Ac.Scale.Max1;
                        }
                        else
                        {
                            SetDtnamic(type, action);
                        }
                    }
                    else if (type == MeasurementType.ACO_mV)
                    {
                        if (_appSettings.Ac.Scale.Fixed)
                        {
                            buffer.CheckForcedMinMax = false;
                            buffer.ForcedMin = (float)_appSettings.Ac.Scale.Min;
                            buffer.ForcedMax = (float)_appSettings.Ac.Scale.Max;
                        }
                        else
                        {
                            SetDtnamic(type, action);
                        }
                    }
                    break;
                case DeviceActionType.HFRoot:
                    if (_appSettings.Hf.Scale.Fixed)
                    {
                        buffer.CheckForcedMinMax = false;
                        buffer.ForcedMin = (float)_appSettings.Hf.Scale.Min;
                        buffer.ForcedMax = (float)_appSettings.Hf.Scale.Max;
                    }
                    else
                    {
                        SetDtnamic(type, action);
                    }
                    break;
                case DeviceActionType.UHFRoot:
                    if (_appSettings.Uhf.Scale.Fixed)
                    {
                        buffer.CheckForcedMinMax = false;
                        buffer.ForcedMin = (float)_appSettings.Uhf.Scale.Min;
                        buffer.ForcedMax = (float)_appSettings.Uhf.Scale.Max;
                    }
                    else
                    {
                        SetDtnamic(type, action);
                    }
                    break;
                case DeviceActionType.TEVRoot:
                    if (_appSettings.Tev.Scale.Fixed)
                    {
                        buffer.CheckForcedMinMax = false;
                        buffer.ForcedMin = (float)_appSettings.Tev.Scale.Min;
                        buffer.ForcedMax = (float)_appSettings.Tev.Scale.Max;
                    }
                    else
                    {
                        SetDtnamic(type, action);
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies GetAutoMax's range as forced limits and turns range checking back on.
        /// </summary>
        void SetDtnamic(MeasurementType type, DeviceActionType action)
        {
            var buffer = ViewModel.Buffer.Prpd;
            var max = GetAutoMax(type, action, out float min);
            buffer.ForcedMax = max;
            buffer.ForcedMin = min;
            buffer.CheckForcedMinMax = true;
        }

        /// <summary>
        /// Returns the top of the automatic range and outputs its bottom: UHF -80..-65, dBmV and
        /// ACO_mV -10..5, ACO_dBAE 0..5 under HFRoot and 0..2 otherwise. Any other type gets min 0 and max
        /// float.MinValue.
        /// </summary>
        static float GetAutoMax(MeasurementType type, DeviceActionType action, out float min)
        {
            // Stays 0 for types outside the switch. ACO_dBAE sets it to 0 explicitly.
            min = 0;
            switch (type)
            {
                case MeasurementType.UHF:
                    min = -80f;
                    return MAX_AUTO_UHF;

                case MeasurementType.dBmV:
                    min = -10f;
                    // dBmV and ACO_mV share the TEV maximum of 5.
                    return MAX_AUTO_TEV;
                case MeasurementType.ACO_mV:
                    min = -10f;
                    return MAX_AUTO_TEV;

                case MeasurementType.ACO_dBAE:
                    if (action == DeviceActionType.HFRoot)
                    {
                        min = 0f;
                        return MAX_AUTO_HF;
                    }

                    min = 0f;
                    return MAX_AUTO_AE;
                default: return float.MinValue;
            }
        }
        /// <summary>
        /// Chooses the amplitude scale first so that the buffer appends with the right limits. It
        /// then passes the selectors and the current IsBipolar mode to the buffer and restarts
        /// AppendWatch. Any exception drops the batch silently.
        /// </summary>
        public void Append<T>(float periodPerPart, float freq, int frameCounter, List<T> items, Func<T, float> ampSelector, Func<T, float> phaseSelector, Func<T, int> cycleSelector, MeasurementType type, DeviceActionType action)
        {
            try
            {
                SetFixedScale(type, action);
                ViewModel?.Buffer.Append(periodPerPart, freq, frameCounter, items, ampSelector, phaseSelector, cycleSelector, IsBipolar);
                AppendWatch.Restart();
            }
            catch
            {
            }
        }
        /// <summary>
        /// The ?. on ViewModel guards against null, and any exception from the buffer is swallowed.
        /// </summary>
        public void Clear()
        {
            try
            {
                ViewModel?.Buffer.Clear();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Wraps BufferedBitmap's pixels through Present and is drawn by OnPaintingCanvas under
        /// _lock. Stop disposes it.
        /// </summary>
        SKBitmap Bitmap { get; set; }

        /// <summary>
        /// Ratio of bitmap pixels to view units. For example, a 540-pixel bitmap in a 360-unit view
        /// gives 1.5.
        /// </summary>
        public float ScaleFactor { get; set; }

        SKPaint ImagePaint { get; } = new SKPaint { IsAntialias = false, FilterQuality = SKFilterQuality.None, HintingLevel = SKPaintHinting.NoHinting };
        /// <summary>
        /// Background gray that fills BufferedBitmap before each render.
        /// </summary>
        Color32 ClearColor { get; } = Color.FromArgb(255, 76, 76, 76).ToColor32();

        void OnPaintingCanvas(object sender, SKPaintGLSurfaceEventArgs e)
        {

            try
            {

                // If no Append arrives for 2000 ms, the buffer is cleared, unless the device uses
                // single mode. The watch then stops so the clear runs only once.
                if (AppendWatch.IsRunning)
                {
                    if (AppendWatch.ElapsedMilliseconds > 2000)
                    {
                        if (!DataModel.DeviceController.Current.CanUseSingleMode)
                            Clear();

                        AppendWatch.Stop();
                    }
                }

                var canvas = sender as SKGLView;
                if (canvas == null)
                    return;
                // While stopped, the canvas is left undrawn.
                if (!IsActive)
                    return;

                // Renders at half the canvas resolution. For example, a 1080×1920 canvas gets a
                // 540×960 bitmap, and the rect below stretches it back to full size.
                var width = (int)((double)canvas.CanvasSize.Width / 2);
                var height = (int)((double)canvas.CanvasSize.Height / 2);

                // A missing Bitmap or a size change rebuilds both buffers, recomputes ScaleFactor
                // and renders at once so the first frame is not empty.
                if (Bitmap == null || BufferedBitmap == null || BufferedBitmap.PixelHeight != height || BufferedBitmap.PixelWidth != width)
                {
                    Init(width, height);
                    ScaleFactor = (float)(width / Width);
                    Bitmap?.Dispose();
                    Bitmap = new SKBitmap(width, height, true);
                    RenderScene(ViewModel.Scene);
                }

                if (BufferedBitmap == null)
                    return;
                SKCanvas skCanvas = e.Surface.Canvas;
                var rect = new SKRect(0, 0, (float)(int)(width * 2.0), (float)(int)(height * 2.0));
                // Shares _lock with RenderThread so the bitmap is never drawn while a render is
                // writing into it.
                lock (_lock)
                    skCanvas.DrawBitmap(Bitmap, rect, ImagePaint);
            }
            catch
            {
            }
            finally
            {
                // Resets in every case, including early returns and errors, which ends the cycle
                // ForceRender started.
                IsRendering = false;
            }
        }
        public Device Device
        {
            get;
            private set;
        }
        public BufferedBitmapBase BufferedBitmap { get; private set; }
        public int PixelWidth { get; private set; }

        public int PixelHeight { get; private set; }

        /// <summary>
        /// Ignores sizes of zero or less and sizes that have not changed. Otherwise it creates a
        /// new pixel buffer and a device that draws into it with a Bresenham line rasterizer.
        /// </summary>
        public void Init(int pixelWidth, int pixelHeight)
        {
            if (pixelWidth <= 0 || pixelHeight <= 0) return;

            if (PixelWidth == pixelWidth && pixelHeight == PixelHeight) return;

            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;

            BufferedBitmap = new BufferedBitmapBase(pixelWidth, pixelHeight);
            Device = new Device(BufferedBitmap, new BresenhamDouble(), null);
            // Lets the device report where each scene text lands in 2D. RenderText then reads
            // those positions.
            Device.TextPositionChangedCallback = ViewModel.HandleTextPositionChanged;
        }
        /// <summary>
        /// Clears, renders and presents while holding _lock. RenderThread already holds _lock when
        /// it calls this, and the C# lock allows the same thread to enter again. Errors leave the
        /// previous pixels in place.
        /// </summary>
        public void RenderScene(Scene render)
        {
            lock (_lock)
            {
                try
                {
                    BufferedBitmap?.Clear(ClearColor);
                    Device?.Render(render);
                    BufferedBitmap?.Present();
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Returns 0 until the first paint has called Init.
        /// </summary>
        public double GetWidth()
        {
            return BufferedBitmap == null ? 0 : BufferedBitmap.PixelWidth;
        }

        public double GetHeight()
        {
            return BufferedBitmap == null ? 0 : BufferedBitmap.PixelHeight;
        }
    }
}
