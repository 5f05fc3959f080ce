/*
 * Draws a series as a filled and stroked outline on a SkiaSharp canvas. DrawChart first reduces
 * the points to a buffer of at least 512 slots, keeping the highest y per slot. It then walks the
 * filled slots left to right to build a closed path from the bottom edge, through each value and
 * back down. The x axis spans the data's own range, while the y axis uses the caller's Min and
 * Max.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
namespace PDUnit.Online
{
    public static class ChartTools
    {
        /// <summary>
        /// w and h act as right and bottom pixel coordinates: x maps onto x0..w and the baseline is
        /// at h.
        /// </summary>
        public static void DrawChart<T>(this SKCanvas canvas, IList<T> _points, Func<T, double> xSelector, Func<T, double> ySelector, float w, float h, float x0, float y0, SKColor? fill, SKColor stoke, double Min, double Max, float strokeThickness)
        {
            // The buffer has max(count, 512) slots, so 100 points are spread over 512 slots with
            // the gaps left as NaN, while 2000 points get 2000 slots.
            double[] spectrum = new double[Math.Max(_points.Count, 512)];
            for (int i = 0; i < spectrum.Length; i++)
            {
                spectrum[i] = double.NaN;
            }

            var xMin = double.MaxValue;
            var yMin = double.MaxValue;
            var xMax = double.MinValue;
            var yMax = double.MinValue;
            for (int i = 0; i < _points.Count; i++)
            {
                var pulse = _points[i];
                var x = xSelector(pulse);
                var y = ySelector(pulse);

                xMin = Math.Min(xMin, x);
                xMax = Math.Max(xMax, x);

                yMin = Math.Min(yMin, y);
                yMax = Math.Max(yMax, y);
            }

            // The caller's Min and Max fix the y axis, so y values outside them are clamped to the
            // bottom or top.
            yMin = Min;
            yMax = Max;

            for (int i = 0; i < _points.Count; i++)
            {
                var pulse = _points[i];
                var x = xSelector(pulse);
                var y = ySelector(pulse);
                // When points share a slot the larger y wins, e.g. ys 3 and 5 keep 5; if every x
                // is equal the range is zero and all points land in slot 0.
                var position = (int)Math.Round(ScaleValue(x, xMin, xMax, 0, spectrum.Length - 1));

                if (double.IsNaN(spectrum[position]))
                {
                    spectrum[position] = y;
                }
                else
                {
                    if (spectrum[position] < y)
                    {
                        spectrum[position] = y;
                    }
                }
            }




            using (var path = new SKPath())
            {
                // Starting at (x0, h) and ending at (w, h) makes Close run along the bottom edge,
                // so the fill covers the area under the curve.
                path.MoveTo(x0, h);
                for (int i = 0; i < spectrum.Length; i++)
                {
                    // Empty slots are skipped, so the line joins across gaps.
                    if (!double.IsNaN(spectrum[i]))
                    {
                        var valX = (float)ScaleValue(i, 0, spectrum.Length - 1, x0, w);
                        // Y is flipped because canvas y grows downward: Min maps to h - y0 and Max
                        // to 7, leaving a 7-pixel top margin.
                        var valY = h - (float)ScaleValue(spectrum[i], yMin, yMax, y0, h - 7);
                        path.LineTo(valX, valY);
                    }
                }
                path.LineTo(w, h);

                path.Close();
                // The fill is drawn before the stroke so the outline stays on top.
                if (fill != null)
                {
                    var fillPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Color = fill.Value
                    };

                    canvas.DrawPath(path, fillPaint);
                }

                var stokePaint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = stoke,
                    StrokeWidth = strokeThickness
                };
                canvas.DrawPath(path, stokePaint);
            }
        }
        /// <summary>
        /// Same clamped mapping as ACCalculator.ScaleValue; a NaN or infinite result falls back to
        /// minScale.
        /// </summary>
        private static double ScaleValue(double value, double min, double max, double minScale, double maxScale)
        {
            if (value < min)
            {
                return minScale;
            }
            if (value > max)
            {
                return maxScale;
            }
            var result = minScale + (value - min) / (max - min) * (maxScale - minScale);
            if (double.IsNaN(result) || double.IsInfinity(result))
            {
                return minScale;
            }
            if (result < minScale)
            {
                return minScale;
            }
            if (result > maxScale)
            {
                return maxScale;
            }
            return result;
        }
    }
}
