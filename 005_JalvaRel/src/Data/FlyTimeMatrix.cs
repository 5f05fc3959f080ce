/*
 * Accumulates a 360 by 64 histogram of the time gap between successive pulses against pulse
 * amplitude. Each public Append turns its input into time and amplitude pairs sorted by time and
 * passes them through AvgFilter, which keeps pulses above half a rolling average. The private
 * Append then computes each gap, widens the axis ranges, rebins existing counts through Collapse
 * when a value falls outside them, and increments one cell per pulse. The public Append methods
 * and Refresh hold _lock, and exceptions while appending are swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalvaRel.Data.TDM;

namespace JalvaRel.Data
{
    public class FlyTimeMatrix
    {
        public bool AmpConvertion { get; set; }

        private readonly object _lock = new object();

        /// <summary>
        /// Starts at 100 with the weight of one sample. Once 5000 samples are counted, each new
        /// amplitude moves it by 1/5001 of the difference.
        /// </summary>
        internal RollingAverage Avg { get; set; } = new RollingAverage(countLimit: 5000, defaultValue: 100);

        /// <summary>
        /// MinY and MaxY start inverted, so the first amplitude seen always widens the range and
        /// causes a Collapse.
        /// </summary>
        public float MinY { get; set; } = float.MaxValue;

        public float MaxY { get; set; } = float.MinValue;

        public float MinX { get; set; } = 0;

        public float MaxX { get; set; } = 0.0039999997f;

        public float[,] Matrix { get; set; } = new float[MX, MY];

        public const int MX = 360;
        public const int MY = 64;
        private const float DefaultPeriodTime = (float)0.02;
        private const float DefaultDegreeTime = (float)(0.02 / 360.0);

        /// <summary>
        /// Масштабирует значение value из интервала [min, max] в интервал [minScale, maxScale]).
        /// </summary>
        /// <returns>Возвращает масштабированное значение.</returns>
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

        /// <summary>
        /// Rebins the counts into new axis ranges and takes no lock itself. Each non-empty cell is
        /// turned back into its x and y values under the current ranges, mapped into the new
        /// ranges, rounded, and added to the target cell. As a result, cells can merge, and values
        /// outside the new range pile up at the edge. For example, with X from 0 to 0.004, column
        /// 359 stands for 0.004 and lands in column 180 (179.5 rounded to even) when the range
        /// becomes 0 to 0.008.
        /// </summary>
        public void Collapse(float newMinY, float newMaxY, float newMinX, float newMaxX)
        {
            var nx = Matrix.GetLength(0);
            var ny = Matrix.GetLength(1);

            var newMatrix = new float[nx, ny];
            for (var i = 0; i < nx; i++)
            {
                for (var j = 0; j < ny; j++)
                {
                    if (Matrix[i, j] > 0)
                    {
                        var x = Scale(i, 0, nx - 1, MinX, MaxX);
                        var y = Scale(j, 0, ny - 1, MinY, MaxY);

                        var newX = (int)Math.Round(Scale(x, newMinX, newMaxX, 0, nx - 1));
                        var newY = (int)Math.Round(Scale(y, newMinY, newMaxY, 0, ny - 1));

                        newMatrix[newX, newY] += Matrix[i, j];
                    }
                }
            }

            MinX = newMinX;
            MaxX = newMaxX;

            MinY = newMinY;
            MaxY = newMaxY;

            Matrix = newMatrix;
        }

        /// <summary>
        /// Under _lock, clears all counts and resets the ranges. X restarts at 0 to 0.002, and the
        /// rolling average restarts at 100 with the weight of one sample.
        /// </summary>
        public void Refresh()
        {
            lock (_lock)
            {
                MinY = float.MaxValue;
                MaxY = float.MinValue;
                Matrix = new float[MX, MY];
                MinX = 0;
                MaxX = 2000 * (float)0.000001;
                Avg.Reset(value: 100, count: 1);
            }
        }

        /// <summary>
        /// Expects pairs sorted by time with Diff 0, as every caller builds them. The first pass
        /// turns Time into the gap to the previous pulse, with the first pulse keeping Diff 0. It
        /// skips gaps above 0.08 and widens maxX, minY and maxY. The X range always restarts at 0
        /// in Collapse.
        /// </summary>
        private void Append(TimeAmpPair[] ordered, float freq)
        {
            try
            {
                var minY = MinY;
                var maxY = MaxY;
                var maxX = MaxX;
                var exceed = false;

                if (ordered == null || ordered.Length == 0)
                {
                    return;
                }

                // переводим Time в разницу между соседними импульсами
                var prev = ordered[0].Diff;
                for (var i = 0; i < ordered.Length; i++)
                {
                    if (i > 0)
                    {
                        ordered[i].Diff = ordered[i].Time - prev;
                    }
                    if (ordered[i].Diff > 0.08f)
                    {
                        continue;
                    }

                    prev = ordered[i].Time;

                    if (ordered[i].Diff > maxX)
                    {
                        maxX = ordered[i].Diff;
                        exceed = true;
                    }

                    if (ordered[i].Amp > maxY)
                    {
                        maxY = ordered[i].Amp;
                        exceed = true;
                    }

                    if (ordered[i].Amp < minY)
                    {
                        minY = ordered[i].Amp;
                        exceed = true;
                    }
                }

                // Rebinning happens before counting, so every pulse counted below fits inside the
                // ranges the second pass uses.
                if (exceed)
                {
                    Collapse(minY, maxY, 0, maxX);
                }

                for (var i = 0; i < ordered.Length; i++)
                {
                    // Pulses with Diff 0 are not counted. This includes the first pulse of each
                    // call.
                    if (ordered[i].Diff != 0)
                    {
                        if (ordered[i].Diff > 0.08f)
                        {
                            continue;
                        }

                        var xx = (int)Math.Round(Scale(ordered[i].Diff, MinX, MaxX, 0, MX - 1));
                        var yy = (int)Math.Round(Scale(ordered[i].Amp, MinY, MaxY, 0, MY - 1));

                        // Gaps that fall into the three lowest columns are never counted.
                        if (xx >= 3)
                        {
                            Matrix[xx, yy]++;
                        }
                    }
                }
            }
            catch
            {
                // empty
            }
        }

        /// <summary>
        /// Lazy filter. The rolling average takes in every amplitude, including rejected ones, and
        /// a pulse passes when its amplitude exceeds half of an average that already includes it.
        /// For example, with average 100 and weight 1, an amplitude of 20 moves the average to 60
        /// and is dropped because 20 is below 30. The callers' ToArray runs it inside _lock.
        /// </summary>
        private IEnumerable<TimeAmpPair> AvgFilter(IEnumerable<TimeAmpPair> data)
        {
            foreach (var el in data)
            {
                Avg.AddOne(el.Amp);
                if (el.Amp > Avg.Value * 0.5)
                {
                    yield return el;
                }
            }
        }

        /// <summary>
        /// Times are ActualTimeOfArrival divided by 1000, sorted ascending. An empty channel leaves
        /// the matrix untouched.
        /// </summary>
        public void Append(PdChannel<IComplexPulse> data)
        {
            lock (_lock)
            {
                try
                {
                    if (data.Count == 0)
                    {
                        return;
                    }

                    var factor = (float)1.0;

                    var ordered = data.OrderBy(i => i.ActualTimeOfArrival).Select(i => new TimeAmpPair((float)(i.ActualTimeOfArrival / 1000),
                        (float)(i.ActualAmplitude * factor), 0)).OrderBy(i => i.Time);

                    var reordered = AvgFilter(ordered).ToArray();

                    Append(reordered, 1f / (float)data.Owner.Period);
                }
                catch
                {
                    // empty
                }
            }
        }

        public void Append(MonitorData data)
        {
            lock (_lock)
            {
                try
                {
                    if (data.Pulses.Count == 0)
                    {
                        return;
                    }

                    // One period is 1 / Freq and one degree is 1/360 of it, so a pulse's time is
                    // SinCount whole periods plus its phase. At Freq 50, a pulse with SinCount 3
                    // and Phase 90 sits at 0.06 + 0.005 = 0.065.
                    var periodTime = (float)(1.0 / data.Parent.Freq);
                    var degreeTime = periodTime / 360;
                    var factor = (float)1.0;

                    var p = data.Pulses;

                    var ordered = p.Select(i => new TimeAmpPair((float)(i.SinCount * periodTime + i.Phase * degreeTime),
                    i.ActualAmplitude * factor, 0)).OrderBy(i => i.Time);

                    var reordered = AvgFilter(ordered).ToArray();

                    Append(reordered, (float)data.Parent.Freq);
                }
                catch
                {
                    // empty
                }
            }
        }

        /// <summary>
        /// The first index is a phase column spread over 0..360 degrees and the second is the
        /// period number. Zero cells are skipped, and other cells are mapped from 1..65535 to [min,
        /// max].
        /// </summary>
        public void Append(ushort[,] data, float min, float max, float freq, bool abs)
        {
            try
            {
                lock (_lock)
                {
                    var periodTime = 1f / freq;
                    var degreeTime = periodTime / 360;

                    var maxAmp = float.MinValue;

                    var coll = new List<TimeAmpPair>();

                    var nx = (ushort)data.GetLength(0);
                    var ny = (ushort)data.GetLength(1);

                    float time, amp;
                    for (ushort bpp = 0; bpp < ny; bpp++)
                    {
                        for (var count = 0; count < nx; count++)
                        {
                            if (data[count, bpp] > 0)
                            {
                                amp = Scale(data[count, bpp], 1, 65535, min, max);

                                time = (float)(bpp * periodTime + Scale(count, 0, nx - 1, 0, 360) * degreeTime);
                                if (abs)
                                {
                                    if (amp < 0)
                                    {
                                        amp *= -1;
                                    }
                                }

                                if (amp > maxAmp)
                                {
                                    maxAmp = amp;
                                }

                                coll.Add(new TimeAmpPair(time, amp, 0));
                            }
                        }
                    }

                    // Only pairs above 20% of the largest amplitude reach the average filter.
                    var ordered = coll.Where(p => (p.Amp > (maxAmp * 0.2))).OrderBy(p => p.Time);
                    var reordered = AvgFilter(ordered).ToArray();

                    Append(reordered, freq);
                }
            }
            catch
            {
                // empty
            }
        }

        private struct TimeAmpPair
        {
            public TimeAmpPair(float time, float amp, float diff)
            {
                Time = time;
                Amp = amp;
                Diff = diff;
            }

            public float Time;
            public float Amp;
            public float Diff;

            public override string ToString()
            {
                return $"{Time}: {Amp}";
            }
        }
    }

    /// <summary>
    /// Weighted running mean in which the stored value counts as Count samples, capped at
    /// CountLimit. It acts as a plain mean at first and as an exponential average after the cap.
    /// For example, value 100 with count 1 followed by AddOne(200) gives 150 with count 2.
    /// </summary>
    public class RollingAverage
    {
        public RollingAverage(double countLimit, double defaultValue)
        {
            CountLimit = countLimit;
            Value = defaultValue;
            Count = 1;
        }

        public double CountLimit { get; }

        public double Value { get; private set; }

        public double Count { get; private set; }

        public void AddOne(double value)
        {
            Add(value, count: 1);
        }

        public void Reset(double value, double count)
        {
            Value = value;
            Count = count;
        }

        public static double Average(double v1, double c1, double v2, double c2)
        {
            return (v1 * c1 + v2 * c2) / (c1 + c2);
        }

        public void Add(double value, double count)
        {
            Value = Average(Value, Math.Min(Count, CountLimit), value, count);

            // Count stops growing once it reaches CountLimit. The Math.Min above keeps the old
            // value's weight at the limit even if a larger step overshoots it.
            if (Count < CountLimit)
            {
                Count += count;
            }
        }
    }
}
