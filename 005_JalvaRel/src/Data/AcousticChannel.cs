/*
 * Holds one acoustic channel's settings and its list of sampled points, plus static signal helpers
 * over such lists. FindPeaks keeps the points whose absolute amplitude is not exceeded anywhere in
 * a surrounding window, and it scans index ranges in parallel. AutoTrigger finds trigger samples
 * from a whole-signal noise floor, a locally recomputed level and a hold-off. GoBack then walks
 * back from a trigger to where the amplitude first rises noticeably. The instance overloads apply
 * these helpers to Points.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace JalvaRel.Data
{
    public class AcousticChannel
    {
        private int _samplingRate = 3000000;

        private bool _isEnabled = true;

        private List<IAcousticPoint> _points = new List<IAcousticPoint>();

        public AcousticDevice Owner { get; set; }

        public bool IsEnabled
        {
            get => _isEnabled;

            set => _isEnabled = value;
        }

        public int SamplingRate
        {
            get => _samplingRate;
            set => _samplingRate = value;
        }

        public double Offset { get; set; }

        public double Frequancy { get; set; }

        public int Number { get; set; }

        public double Amplitude { get; set; }

        public double Excess { get; set; }

        public List<IAcousticPoint> Points
        {
            get => _points;
            set => _points = value;
        }

        /// <summary>
        /// One sample as used by AutoTrigger and GoBack. X is the point's Time, Y is its absolute
        /// amplitude, and Index is its position in the source list, which GoBack uses to reach
        /// neighbouring points.
        /// </summary>
        public struct Point
        {
            public Point(double x, float y, int index)
            {
                Index = index;
                X = x;
                Y = y;
            }

            public double X;
            public float Y;
            public int Index;
        }

        /// <summary>
        /// Maps value linearly from [min, max] to [minScale, maxScale] and clamps the result to the
        /// target range. For example, Scale(5, 0, 10, 0, 100) gives 50 and Scale(15, 0, 10, 0, 100)
        /// gives 100. When min equals max, the division yields NaN or infinity, and minScale is
        /// returned.
        /// </summary>
        public static float Scale(float value, float min, float max, float minScale, float maxScale)
        {
            var result = minScale + (((value - min) / (max - min)) * (maxScale - minScale));
            if (float.IsNaN(result) || float.IsInfinity(result))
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

        public static double Scale(double value, double min, double max, double minScale, double maxScale)
        {
            var result = minScale + (((value - min) / (max - min)) * (maxScale - minScale));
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

        /// <summary>
        /// Проверяет, есть ли в указанном диапазоне элементы, которые больше по значению, чем value.
        /// </summary>
        private static bool RangeAnyBigger(IList<IAcousticPoint> values, float value, int checksOnEachSide, int index)
        {
            // The window runs from index - checksOnEachSide inclusive to index + checksOnEachSide
            // exclusive, clipped to the list. The test is strictly greater, so equal amplitudes in
            // the window do not disqualify the point.
            var count = Math.Min(values.Count, index + checksOnEachSide);
            var start = Math.Max(0, index - checksOnEachSide);
            for (var i = start; i < count; i++)
            {
                if (Math.Abs(values[i].Amplitude) > value)
                {
                    return true;
                }
            }

            return false;
        }

        public static ConcurrentBag<IAcousticPoint> FindPeaks(IList<IAcousticPoint> values, int rangeOfPeaks)
        {
            var bag = new ConcurrentBag<IAcousticPoint>();

            // Splits the list into ranges of Count / 8 items plus a shorter tail. For example, 100
            // points give eight ranges of 12 up to 96 and a tail from 96 to 100. An empty list
            // produces no ranges and an empty bag.
            var chunkSize = Math.Max(1, values.Count / 8);
            var from = 0; // make some chanks, for parallel calculate
            var chanks = new List<Tuple<int, int>>();
            var to = chunkSize;
            while (to < values.Count)
            {
                chanks.Add(new Tuple<int, int>(from, to));
                from = to;
                to += chunkSize;
            }

            if (from < values.Count)
            {
                chanks.Add(new Tuple<int, int>(from, values.Count));
            }

            // Each range is checked against the whole list, so windows can cross range borders.
            // The bag keeps no order, so peaks do not come back in index order.
            Parallel.ForEach(chanks, c =>
            {
                foreach(var point in FindPeaks(values, rangeOfPeaks, c.Item1, c.Item2))
                {
                    bag.Add(point);
                }
            });

            return bag;
        }

        /// <summary>
        /// Looks at most maxSteps points back from the trigger. avgPrev is the mean absolute
        /// amplitude over the older half of that span, and max is the peak within maxSteps / 2 on
        /// either side of the trigger. Scanning forward, it returns the Time of the first point
        /// whose local peak (range / 2 each side) beats both ampFactor * max and avgPrev; otherwise
        /// it returns the trigger's own X. With the defaults and Index 5000, avgPrev covers
        /// 3976..4487 and the scan covers 3976..4999.
        /// </summary>
        public static double GoBack(List<IAcousticPoint> points, Point point, int maxSteps = 1024, int range = 32, double ampFactor = 0.3)
        {
            var avgPrev = AvgAmpOnRange(points, point.Index - maxSteps, point.Index - (maxSteps / 2));
            var max = MaxAmpOnRange(points, point.Index, maxSteps);

            var from = Math.Max(point.Index - maxSteps, 0);
            for (var i = from; i < point.Index; i++)
            {
                var current = MaxAmpOnRange(points, i, range);
                if (current > max * ampFactor && current > avgPrev)
                {
                    var x = points[i];
                    return x.Time;
                }
            }

            return point.X;
        }

        private static float AvgAmpOnRange(List<IAcousticPoint> points, int from, int to)
        {
            float result = 0;
            from = Math.Max(0, from);
            to = Math.Min(points.Count, to);
            for (var i = from; i < to; i++)
            {
                result += Math.Abs(points[i].Amplitude);
            }

            return result / (to - from);
        }

        private static float MaxAmpOnRange(List<IAcousticPoint> points, int index, int range)
        {
            float amp = 0;
            var from = Math.Max(0, index - (range / 2));
            var to = Math.Min(points.Count, index + (range / 2));
            for (var i = from; i < to; i++)
            {
                amp = Math.Max(amp, Math.Abs(points[i].Amplitude));
            }

            return amp;
        }

        public List<Point> AutoTrigger(int noiseLevel = 2048, int HOLDOFF = 1024, int CHUNK = 64)
        {
            return AutoTrigger(_points, noiseLevel, HOLDOFF, CHUNK);
        }

        /// <summary>
        /// A sample triggers when its absolute amplitude reaches the current local level, exceeds
        /// the whole-signal hold level, and more than HOLDOFF non-triggering samples have passed
        /// since the start or the last trigger.
        /// </summary>
        public static List<Point> AutoTrigger(List<IAcousticPoint> sourcePoints, int noiseLevel = 2048, int HOLDOFF = 1024, int CHUNK = 64)
        {
            var values = sourcePoints.Select((p, i) => new Point(p.Time, Math.Abs(p.Amplitude), i)).ToArray();
            var current = new List<Point>();

            var calcEach = 4 * CHUNK;
            // calc starts at int.MaxValue so the local level is computed on the first sample.
            // After that it is recomputed every 4 * CHUNK + 1 samples, from the next four blocks.
            var calc = int.MaxValue;

            var tickCount = 0;
            double triggerLevel = 0;
            var triggerHold = GetTriggerLevel(values, 0, noiseLevel, int.MaxValue);
            for (var i = 0; i < values.Length; i++)
            {
                var p = values[i];
                if (calc > calcEach)
                {
                    calc = 0;
                    triggerLevel = GetTriggerLevel(values, i, CHUNK, 4);
                }

                if (p.Y >= triggerLevel && p.Y > triggerHold && tickCount > HOLDOFF)
                {
                    tickCount = 0;
                    current.Add(p);
                }
                else
                {
                    tickCount++;
                }

                calc++;
            }

            return current;
        }

        /// <summary>
        /// Averages the block maxima of Y over at most chunkCount consecutive blocks starting at
        /// index. Because i is reset to 0 and then incremented, the first block spans chunk + 2
        /// samples and later blocks span chunk + 1; for chunk 64 that is 66, then 65. A trailing
        /// partial block is dropped, and 0 is returned when not even one block fits.
        /// </summary>
        private static double GetTriggerLevel(Point[] values, int index, int chunk, int chunkCount)
        {
            var chunks = new List<double>();
            double mx = double.MinValue;
            var i = 0;
            for (var j = index; j < values.Length; j++)
            {
                if (chunks.Count >= chunkCount)
                {
                    break;
                }

                mx = Math.Max(mx, values[j].Y);
                if (i > chunk)
                {
                    i = 0;
                    chunks.Add(mx);
                    mx = double.MinValue;
                }

                i++;
            }

            if (chunks.Count == 0)
            {
                return 0;
            }

            return chunks.Average();
        }

        /// <summary>
        /// Returns the points in [from, to) that pass the window test. Their windows may reach
        /// outside [from, to).
        /// </summary>
        public static List<IAcousticPoint> FindPeaks(IList<IAcousticPoint> values, int rangeOfPeaks, int from, int to)
        {
            var current = new List<IAcousticPoint>();
            var halfRange = rangeOfPeaks / 2;

            for (var i = from; i < to; i++)
            {
                var cur = Math.Abs(values[i].Amplitude);
                if (!RangeAnyBigger(values, cur, halfRange, i))
                {
                    current.Add(values[i]);
                }
            }

            return current;
        }

        public IEnumerable<IAcousticPoint> FindPeaks(int rangeOfPeaks)
        {
            return FindPeaks(Points, rangeOfPeaks);
        }
    }
}
