/*
 * Shows a schematic bitmap on a SkiaSharp canvas and places sensor markers over it in the
 * `sensors` layout. When the Schematic bindable property changes, the image is decoded on a
 * background task and the canvas is invalidated. Each paint fits the image into the canvas,
 * turning it 90 degrees when the canvas is taller than it is wide, and then rebuilds every marker
 * from the same scale and offsets. Controls holds the current markers so each repaint can unhook
 * and remove them first. Tapping a marker that is not completed pulses it and raises
 * SensorSelected.
 */
using JalvaRel.Vibration.Data;
using System;
using JalvaRel.Vibration.Data.Api;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using P = JalvaRel.Vibration.Data.Api;

namespace JalvaRel.Vibration.Client.Views
{
    /// <summary>
    /// Grid that carries its sensor in Tag, so the tap handler can get the sensor back from the
    /// sender.
    /// </summary>
    public class TaggedGrid : Grid
    {
        public object Tag { get; set; }
    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SchematicView : ContentView
	{
        public SchematicView()
        {
            InitializeComponent();
        }

        public static readonly BindableProperty SchematicProperty =
            BindableProperty.Create(nameof(Schematic), typeof(P.VShematicJson), typeof(SchematicView), default(P.VShematicJson), propertyChanged: SchematicPropertyChanged);

        public P.VShematicJson Schematic
        {
            get { return (P.VShematicJson)GetValue(SchematicProperty); }
            set { SetValue(SchematicProperty, value); }
        }

        /// <summary>
        /// Static callback required by BindableProperty; it forwards the change to the instance
        /// handler.
        /// </summary>
        private static void SchematicPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as SchematicView)?.SchematicPropertyChanged(oldValue, newValue);
        }

        /// <summary>
        /// Decoded bitmap of the current schematic, null when Schematic is null; OnPainting draws
        /// nothing beyond a clear while it is null.
        /// </summary>
        public SKBitmap Image
        {
            get;
            private set;
        }

        /// <summary>
        /// async void so the property callback can await decoding without blocking the UI thread;
        /// failures are swallowed so a bad image cannot crash the view.
        /// </summary>
        private async void SchematicPropertyChanged(object oldValue, object newValue)
        {
            try
            {
                // Releases the old native bitmap before the reference is replaced.
                Image?.Dispose();
                if (Schematic == null)
                {
                    Image = null;
                }
                else
                {
                    Image = await Task.Run(() => SKBitmap.Decode(Schematic.GetImageData()));
                }
                // Forces OnPainting to run again, which redraws the image and rebuilds the
                // markers.
                canvas.InvalidateSurface();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Linearly maps value from [min, max] onto [minScale, maxScale] and clamps the result;
        /// e.g. 50 in [0, 200] onto [0, 800] gives 0 + 50/200*800 = 200.
        /// </summary>
        private static double ScaleValue(double value, double min, double max, double minScale, double maxScale)
        {
            if (value < min) return minScale;
            if (value > max) return maxScale;
            var scale = minScale + ((value - min) / (max - min) * (maxScale - minScale));
            // When min equals max the division yields NaN or infinity, so minScale is returned
            // instead.
            if (double.IsNaN(scale) || double.IsInfinity(scale)) return minScale;
            if (scale < minScale) return minScale;
            if (scale > maxScale) return maxScale;
            return scale;
        }

        /// <summary>
        /// Turns a point around centerPoint with the 2D rotation matrix; with Y pointing down a
        /// positive angle turns clockwise, e.g. (1, 0) about (0, 0) by 90 gives about (0, 1).
        /// </summary>
        private static Point RotatePoint(Point pointToRotate, Point centerPoint, double angleInDegrees)
        {
            double angleInRadians = angleInDegrees * (Math.PI / 180);
            double cosTheta = Math.Cos(angleInRadians);
            double sinTheta = Math.Sin(angleInRadians);
            return new Point
            {
                X = (cosTheta * (pointToRotate.X - centerPoint.X) -
                        sinTheta * (pointToRotate.Y - centerPoint.Y) + centerPoint.X),
                Y = (sinTheta * (pointToRotate.X - centerPoint.X) +
                        cosTheta * (pointToRotate.Y - centerPoint.Y) + centerPoint.Y)
            };
        }

        /// <summary>
        /// Returns a new bitmap sized to the bounding box of the turned image, which the caller
        /// must dispose; at 90 degrees a 400x300 image gives 300x400, because the cosine is near
        /// zero and the int cast drops it.
        /// </summary>
        public static SKBitmap RotateImage(SKBitmap bitmap, double angle)
        {
            double radians = Math.PI * angle / 180;
            float sine = (float)Math.Abs(Math.Sin(radians));
            float cosine = (float)Math.Abs(Math.Cos(radians));
            int originalWidth = bitmap.Width;
            int originalHeight = bitmap.Height;
            int rotatedWidth = (int)(cosine * originalWidth + sine * originalHeight);
            int rotatedHeight = (int)(cosine * originalHeight + sine * originalWidth);

            var rotatedBitmap = new SKBitmap(rotatedWidth, rotatedHeight);
            using (var surface = new SKCanvas(rotatedBitmap))
            {
                // Moves the origin to the new center, turns the canvas, then shifts back by half
                // the original size, so the source is drawn centered in the larger box.
                surface.Translate(rotatedWidth / 2, rotatedHeight / 2);
                surface.RotateDegrees((float)angle);
                surface.Translate(-originalWidth / 2, -originalHeight / 2);
                surface.DrawBitmap(bitmap, new SKPoint());
            }
            return rotatedBitmap;
        }

        /// <summary>
        /// Markers now in the sensors layout; AddSensors empties and refills it on every paint.
        /// </summary>
        public List<TaggedGrid> Controls { get; } = new List<TaggedGrid>();

        /// <summary>
        /// Turned copy of Image used in portrait; it is disposed and recreated on each portrait
        /// paint.
        /// </summary>
        public SKBitmap Rotated { get; private set; }

        /// <summary>
        /// Set on each paint to half the canvas size in canvas pixels.
        /// </summary>
        public Point CanvasCenter { get; set; }

        /// <summary>
        /// Shrinks the view to 0.7 over the first half of 250 ms and back to 1 over the second
        /// half, at 16 ms per frame; any exception is ignored.
        /// </summary>
        private void AnimateSlow(View image, string name)
        {
            try
            {
                var a = new Animation();
                a.Add(0, 0.5, new Animation(v => image.Scale = v, 1, 0.7));
                a.Add(0.5, 1, new Animation(v => image.Scale = v, 0.7, 1));
                a.Commit(this, name, 16, 250, null, null, null);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Splits the id into its two bytes in the machine's byte order; on little-endian platforms
        /// 515 (0x0203) gives bytes 3 and 2, shown as "4/2".
        /// </summary>
        public static string PositionToString(ushort id)
        {
            var x = BitConverter.GetBytes(id);
            return $"{x[0] + 1}/{x[1]}";
        }

        /// <summary>
        /// Builds a square marker of side sz. A completed sensor shows its value rounded to one
        /// decimal over a translucent frame, red when state &gt; 0 and green otherwise, and an
        /// empty grid when the value is null. Any other sensor shows a circle labelled with
        /// PositionToString, filled green when it has parameters and gray when it has none.
        /// </summary>
        private TaggedGrid GetControl(double sz, VSensorJson sensor, bool completed, double? value, int state)
        {
            var grid = new TaggedGrid
            {
                WidthRequest = sz,
                HeightRequest = sz,
                Tag = sensor
            };
            if (completed)
            {
                if (value != null)
                {
                    grid.Children.Add(new Frame
                    {
                        VerticalOptions = new LayoutOptions(LayoutAlignment.Center, false),
                        HorizontalOptions = new LayoutOptions(LayoutAlignment.Center, false),
                        Background = new SolidColorBrush(Color.FromRgba(255, 255, 255, 200)),
                        HasShadow = true
                    });
                    grid.Children.Add(new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        LineBreakMode = LineBreakMode.NoWrap,
                        Margin = new Thickness(2),
                        TextColor = state > 0 ? Color.Red : Color.Green,
                        Text = Math.Round((double)value, 1).ToString(),
                        VerticalOptions = new LayoutOptions(LayoutAlignment.Center, false),
                        HorizontalOptions = new LayoutOptions(LayoutAlignment.Center, false)
                    });
                }
            }
            else
            {
                var ellipse = new Ellipse
                {
                    StrokeThickness = 1,
                    WidthRequest = sz,
                    HeightRequest = sz
                };
                if (sensor.Parameters.Count > 0)
                {
                    ellipse.Stroke = new SolidColorBrush(Color.DodgerBlue);
                    ellipse.Fill = new SolidColorBrush(Color.LightGreen);
                }
                else
                {
                    ellipse.Stroke = new SolidColorBrush(Color.DodgerBlue);
                    ellipse.Fill = new SolidColorBrush(Color.LightGray);
                }
                grid.Children.Add(ellipse);
                grid.Children.Add(new Label
                {
                    VerticalOptions = new LayoutOptions(LayoutAlignment.Center, false),
                    HorizontalOptions = new LayoutOptions(LayoutAlignment.Center, false),
                    Text = PositionToString((ushort)sensor.Id)
                });
            }
            return grid;
        }

        /// <summary>
        /// Results keyed by sensor id: Key is the shown value (may be null), Value is the state
        /// that picks red over green; changes show on the next paint.
        /// </summary>
        public Dictionary<int, KeyValuePair<double?, int>> SensorsDone { get; set; }

        /// <summary>
        /// cw/ch are the canvas size and iw/ih the drawn image size, both in canvas pixels; dx/dy
        /// are the image offsets and scale is bitmap-to-canvas. Every position is converted from
        /// canvas pixels into sensors layout units with ScaleValue.
        /// </summary>
        private void AddSensors(double cw, double ch, double iw, double ih, double dx, double dy, double scale, int rotation)
        {
            // Detaches the handler before removing each old marker, so discarded markers no longer
            // point at this view.
            foreach (var tgr in Controls)
            {
                foreach (var tap in tgr.GestureRecognizers.OfType<TapGestureRecognizer>())
                {
                    tap.Tapped -= Tgr_Tapped;
                }
                sensors.Children.Remove(tgr);
            }
            var width = sensors.Width;
            var height = sensors.Height;
            Controls.Clear();
            // Runs after the clear, so a null schematic leaves no markers.
            if (Schematic == null) return;
            // Drawn image size in layout units; e.g. iw 600 on a 1200-pixel canvas with a
            // 400-unit-wide layout gives 200.
            var realWidth = ScaleValue(iw, 0, cw, 0, width);
            var realHeight = ScaleValue(ih, 0, ch, 0, height);
            // Adds markers in descending Ix order; children added later draw above earlier ones,
            // so the lowest Ix ends up on top.
            foreach (var sensor in Schematic.Sensors.OrderByDescending(i => i.Ix))
            {
                var completed = false;
                double? val = null;
                var state = 0;
                if (SensorsDone != null && SensorsDone.ContainsKey(sensor.Id))
                {
                    completed = true;
                    val = SensorsDone[sensor.Id].Key;
                    state = SensorsDone[sensor.Id].Value;
                }
                // Without CanSeeAllSensors, sensors that have no parameters are skipped entirely.
                if (!ApiController.Current.CanSeeAllSensors)
                    if(sensor.Parameters.Count == 0)
                    {
                        continue;
                    }
                // R*2 is scaled from bitmap pixels to canvas pixels and then to layout units, and
                // the result is used as the marker's full width and height.
                var sensorRadius = ScaleValue(sensor.R * scale * 2, 0, cw, 0, width);
                var tgr = GetControl(sensorRadius, sensor, completed, val, state);
                // Only markers that are not completed get a tap recognizer, so completed ones
                // cannot be selected.
                if (completed == false)
                {
                    var tap = new TapGestureRecognizer
                    {
                        NumberOfTapsRequired = 1
                    };
                    tap.Tapped += Tgr_Tapped;

                    tgr.GestureRecognizers.Add(tap);
                }
                // In portrait the drawn image's width spans the schematic height, so X is mapped
                // across realHeight and Y across realWidth. A 90-degree turn about the origin
                // sends (xp, yp) to (-yp, xp), and adding realWidth brings x back into range. For
                // a 1000x500 schematic with realWidth 250 and realHeight 500, the point (1000, 0)
                // lands at (250, 500), the bottom-right corner.
                if (rotation != 0)
                {
                    var rw = (float)ScaleValue(dx, 0, cw, 0, width);
                    var rh = (float)ScaleValue(dy, 0, ch, 0, height);
                    var xp = ScaleValue(sensor.X, 0, Schematic.Width, 0, realHeight);
                    var yp = ScaleValue(sensor.Y, 0, Schematic.Height, 0, realWidth);
                    var p = RotatePoint(new Point(xp, yp), new Point(0, 0), rotation);
                    xp = p.X + realWidth;
                    yp = p.Y;
                    // rw/rh add the image offset, and subtracting half the size centers the marker
                    // on the sensor point.
                    sensors.Children.Add(tgr, new Point(xp + rw - (sensorRadius / 2), yp + rh - (sensorRadius / 2)));
                }
                else
                {
                    var rw = (float)ScaleValue(dx, 0, cw, 0, width);
                    var rh = (float)ScaleValue(dy, 0, ch, 0, height);
                    var xp = ScaleValue(sensor.X, 0, Schematic.Width, 0, realWidth);
                    var yp = ScaleValue(sensor.Y, 0, Schematic.Height, 0, realHeight);
                    sensors.Children.Add(tgr, new Point(xp + rw - (sensorRadius / 2), yp + rh - (sensorRadius / 2)));
                }
                Controls.Add(tgr);
                AnimateSlow(tgr, sensor.Id.ToString());
            }
        }

        /// <summary>
        /// Raised with the sensor whose marker was tapped.
        /// </summary>
        public event EventHandler<VSensorJson> SensorSelected;

        /// <summary>
        /// The sender is the TaggedGrid because the recognizer is attached to the grid itself.
        /// </summary>
        private void Tgr_Tapped(object sender, EventArgs e)
        {
            if (sender is TaggedGrid tgr && tgr.Tag is VSensorJson sensor)
            {
                AnimateSlow(tgr, sensor.Id.ToString());
                SensorSelected?.Invoke(this, sensor);
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// Clears the canvas and fits the image while keeping its aspect ratio. On a 1200x800
        /// canvas a 600x600 image gives sx 2 and sy 1.333, so scale 1.333, drawn size 800x800, dx
        /// 200 and dy 0.
        /// </summary>
        private void OnPainting(object sender, SKPaintSurfaceEventArgs e)
        {
            try
            {
                if (sender is SKCanvasView view)
                {
                    SKImageInfo info = e.Info;
                    SKSurface surface = e.Surface;
                    SKCanvas canvas = surface.Canvas;
                    // CanvasSize is in pixels, not layout units, which is why AddSensors rescales
                    // every position.
                    var h = view.CanvasSize.Height;
                    var w = view.CanvasSize.Width;
                    CanvasCenter = new Point(w / 2, h / 2);
                    canvas.Clear(SKColors.Transparent);
                    if (Image == null) return;
                    SKBitmap displayBitmap = null;
                    int rotation = 0;
                    // A portrait canvas shows the image turned 90 degrees, and that rotation is
                    // passed on so the markers are turned the same way.
                    if (h > w)
                    {
                        Rotated?.Dispose();
                        Rotated = RotateImage(Image, 90);
                        displayBitmap = Rotated;
                        rotation = 90;
                    }
                    else
                    {
                        displayBitmap = Image;
                        rotation = 0;
                    }

                    var sx = w / displayBitmap.Width;
                    var sy = h / displayBitmap.Height;
                    var scale = Math.Min(sx, sy);
                    var newWidth = displayBitmap.Width * scale;
                    var newHeight = displayBitmap.Height * scale;
                    var dx = (w - newWidth) / 2;
                    var dy = (h - newHeight) / 2;

                    canvas.DrawBitmap(displayBitmap, new SKRect(dx, dy, newWidth + dx, newHeight + dy));
                    // Markers are rebuilt on every paint, so invalidating the canvas also
                    // refreshes SensorsDone results.
                    AddSensors(w, h, newWidth, newHeight, dx, dy, scale, rotation);
                }
            }
            catch
            {

            }
        }
	}
}
