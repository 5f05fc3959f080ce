/*
 * Builds phase-resolved histograms from pulse batches. Each Append bins one batch into a 128 by 96
 * phase-by-amplitude count matrix with its own amplitude range and timestamp. When asked, it drops
 * items older than Lifespan. Combine merges all stored items onto their shared amplitude range,
 * moving each bin to its row in the wider range. RescaleTo does the same for a single item. Every
 * member that reads or changes the item list holds one lock, so appends and merges from different
 * threads do not interleave.
 */
using PDUnit.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalvaRel.SharedControls
{
    public class PRPDBuffer
    {
        /// <summary>
        /// Default upper amplitude bounds for auto range, picked by GetAutoMax; pulse data above
        /// them still widens the range.
        /// </summary>
        public const double MAX_AUTO_UHF = -65;
        public const double MAX_AUTO_HF = 5;
        public const double MAX_AUTO_AE = 2;
        public const double MAX_AUTO_TEV = 5;
        public const double MAX_AUTO_AA = 5;

        /// <summary>
        /// Grid size: columns for phase and rows for amplitude; Append fills columns 0 to 127 and
        /// rows 0 to 95, the last valid indexes.
        /// </summary>
        public const int MX = 128;
        public const int MY = 96;

        public TimeSpan Lifespan { get => _lifespan; set => _lifespan = value; }

        private readonly object _lock = new object();
        private readonly List<PRPDBufferItem> _items = new List<PRPDBufferItem>();
        /// <summary>
        /// By default items expire twenty seconds after their timestamp.
        /// </summary>
        private TimeSpan _lifespan = TimeSpan.FromSeconds(20);

        public void Clear()
        {
            lock (_lock)
            {
                _items.Clear();
            }
        }

        /// <summary>
        /// On an empty list the outputs stay at the sentinels MaxValue and MinValue; Append calls
        /// it only when the batch has pulses.
        /// </summary>
        private static void MinMax<T>(IList<T> pulses, Func<T, double> amplitudeSelector, out double min, out double max)
        {
            min = double.MaxValue;
            max = double.MinValue;
            for (int i = 0; i < pulses.Count; i++)
            {
                var x = amplitudeSelector(pulses[i]);
                min = Math.Min(min, x);
                max = Math.Max(max, x);
            }
        }

        /// <summary>
        /// A fixed range applies only when both bounds are set and differ; otherwise Append uses
        /// auto range.
        /// </summary>
        public double? FixedMin { get; set; }
        public double? FixedMax { get; set; }

        /// <summary>
        /// Gives the default auto range for a type through min and the return value, for example
        /// UHF -80 to -65, and HF 0 to 5 under HFRoot or 0 to 2 otherwise. Unlisted types return
        /// min 0 and max MinValue, so the pulse maximum wins while the lower bound still reaches
        /// down to 0.
        /// </summary>
        static double GetAutoMax(Data.MeasurementType type, DeviceActionType action, out double min)
        {
            min = 0;
            switch (type)
            {
                case Data.MeasurementType.UHF:
                    min = -80;
                    return MAX_AUTO_UHF;
                case Data.MeasurementType.dBmV:
                    min = -10;
                    return MAX_AUTO_TEV;
                case Data.MeasurementType.ACO_dBAE:
                    min = -10;
                    return MAX_AUTO_AA;
                case Data.MeasurementType.HF:
                    if (action == DeviceActionType.HFRoot)
                    {
                        min = 0;
                        return MAX_AUTO_HF;
                    }
                    else
                    {
                        min = 0;
                        return MAX_AUTO_AE;
                    }
            }
            return double.MinValue;
        }

        /// <summary>
        /// Merges the ranges of all stored items; returns false with the sentinel values when the
        /// buffer is empty.
        /// </summary>
        public bool GetMinMax(out double min, out double max)
        {
            lock (_lock)
            {
                min = double.MaxValue;
                max = double.MinValue;
                foreach (var item in _items)
                {
                    min = Math.Min(min, item.Min);
                    max = Math.Max(max, item.Max);
                }

                return _items.Count > 0;
            }
        }

        /// <summary>
        /// For example, 180 degrees gives pi.
        /// </summary>
        public static double ConvertToRadians(double angle)
        {
            return (Math.PI / 180) * angle;
        }

        /// <summary>
        /// Returns true when any pulse exceeded a fixed maximum; always false for an empty batch or
        /// in auto range.
        /// </summary>
        public bool Append<T>(IList<T> pulses, DateTime timestamp, Func<T, double> amplitudeSelector, Func<T, double> phaseSelector, Data.MeasurementType type, DeviceActionType action, bool canRemove)
        {
            lock (_lock)
            {
                var overflow = false;
                if (pulses.Count > 0)
                {
                    // For example, FixedMin = FixedMax = 0 still selects auto range.
                    var autoRange = !(FixedMin.HasValue && FixedMax.HasValue && FixedMin.Value != FixedMax.Value);
                    MinMax(pulses, amplitudeSelector, out double min, out double max);
                    double autoMin, autoMax;
                    if (!autoRange)
                    {
                        min = FixedMin.Value;
                        max = FixedMax.Value;
                    } else
                    {
                        autoMax = GetAutoMax(type, action, out autoMin);
                        // Auto range only widens the defaults: UHF pulses from -70 to -60 give a
                        // range of -80 to -60.
                        max = Math.Max(autoMax, max);
                        min = Math.Min(autoMin, min);
                    }

                    var f = new PRPDBufferItem()
                    {
                        Min = min,
                        Max = max,
                        Time = timestamp,
                        Matrix = new uint[MX, MY],
                        Type = type,
                        Action = action
                    };

                    for (int i = 0; i < pulses.Count; i++)
                    {
                        var pulse = pulses[i];
                        var x = (int)Math.Round(Utils.Scale(phaseSelector(pulse), 0, 360, 0, 127), 0);
                        var ampl = amplitudeSelector(pulse);
                        // Overflow is checked only against a fixed range and is set once per
                        // batch.
                        if (!autoRange && !overflow && ampl > max)
                        {
                            overflow = true;
                        }
                        var y = (int)Math.Round(Utils.Scale(ampl, min, max, 0, 95));
                        // Clamping keeps amplitudes outside a fixed range on the bottom or top row
                        // instead of indexing past the matrix.
                        y = Math.Max(0, Math.Min(MY - 1, y));
                        f.Matrix[x, y] += 1;
                    }
                    _items.Add(f);
                }

                // Expiry measures age against the local clock, so timestamps must use
                // DateTime.Now's clock; an empty batch can still trigger the cleanup.
                if (canRemove)
                {
                    var now = DateTime.Now;
                    // ToArray takes a copy first, because removing from the list while enumerating
                    // it would throw.
                    foreach (var item in _items.Where(j => now - j.Time > _lifespan).ToArray())
                    {
                        _items.Remove(item);
                    }
                }
                return overflow;
            }
        }

        /// <summary>
        /// Returns null when there is nothing stored. Otherwise builds one matrix spanning the
        /// widest range, sets Duration to the item count and records the largest bin count in
        /// MaxCount.
        /// </summary>
        public PRPDBufferItem Combine()
        {
            lock (_lock)
            {
                if (_items.Count == 0)
                {
                    return null;
                }

                var min = double.MaxValue;
                var max = double.MinValue;
                for (int i = 0; i < _items.Count; i++)
                {
                    min = Math.Min(min, _items[i].Min);
                    max = Math.Max(max, _items[i].Max);
                }

                var combined = new PRPDBufferItem
                {
                    Min = min,
                    Max = max,
                    Matrix = new uint[MX, MY],
                    Duration = _items.Count
                };

                for (int i = 0; i < _items.Count; i++)
                {
                    var src = _items[i];
                    for (int x = 0; x < MX; x++)
                    {
                        for (int y = 0; y < MY; y++)
                        {
                            if (src.Matrix[x, y] != 0)
                            {
                                // Converts the row back to an amplitude in the source item's
                                // range, then finds its row in the combined range, which encloses
                                // every item's range.
                                var srcRealY = (Utils.Scale(y, 0, 95, src.Min, src.Max));
                                var scaled_srcRealY = (int) Math.Round(Utils.Scale(srcRealY, min, max, 0, 95));
                                combined.Matrix[x, scaled_srcRealY] += src.Matrix[x, y];
                                combined.MaxCount = Math.Max(combined.MaxCount, combined.Matrix[x, scaled_srcRealY]);
                            }
                        }
                    }
                }

                return combined;
            }
        }


    }

    /// <summary>
    /// One histogram snapshot: counts plus the amplitude range its rows span, and the time and kind
    /// of measurement.
    /// </summary>
    public class PRPDBufferItem
    {
        public Data.MeasurementType Type { get; set; }
        public DeviceActionType Action { get; set; }

        /// <summary>
        /// Bins counts into a new amplitude range, keeping columns and recomputing MaxCount. Type,
        /// Action, Time and Duration are not carried over. Rows are not clamped, so min to max
        /// should enclose this item's range.
        /// </summary>
        public PRPDBufferItem RescaleTo(double min, double max)
        {
            var ret = new PRPDBufferItem
            {
                Min = min,
                Max = max,
                Matrix = new uint[PRPDBuffer.MX, PRPDBuffer.MY]
            };

            var x_new = 0;
            var y_new = 0;

            var y_max = PRPDBuffer.MY - 1;

            for (int x_orig = 0; x_orig < PRPDBuffer.MX; x_orig++)
            {
                for (int y_orig = 0; y_orig < PRPDBuffer.MY; y_orig++)
                {
                    if (this.Matrix[x_orig, y_orig] != 0)
                    {
                        x_new = x_orig;

                        var realY = (Utils.Scale(y_orig, 0, y_max, this.Min, this.Max));
                        y_new = (int)Math.Round(Utils.Scale(realY, min, max, 0, y_max));
                        ret.Matrix[x_new, y_new] += this.Matrix[x_orig, y_orig];
                        ret.MaxCount = Math.Max(ret.MaxCount, ret.Matrix[x_new, y_new]);
                    }
                }
            }

            return ret;

        }

        /// <summary>
        /// Combine sets this to the number of items merged.
        /// </summary>
        public double Duration { get; set; }
        public double Min { get; set; }
        public double Max { get; set; }
        public uint[,] Matrix { get; set; }
        public DateTime Time { get; set; }

        /// <summary>
        /// For optimization only (1*60 gist) - within results only
        /// </summary>
        public uint MaxCount { get; set; }
    }
}
