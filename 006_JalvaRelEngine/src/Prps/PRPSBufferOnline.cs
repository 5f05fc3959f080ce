using System;
using System.Collections.Generic;
using System.Linq;

namespace JalvaRel.Engine.Prps
{
    /// <summary>
    /// Phase-resolved pulse sequence of the last Seconds: a ring of power cycles, each split into
    /// phase columns, fed part by part from the device and read by the display. Prpd holds the
    /// amplitude range and makes the PRPD histogram of the same cycles. Append and Get may run on
    /// different threads.
    /// </summary>
    public class PRPSBufferOnline
    {
        private class Cycle
        {
            public float[] Peaks;
            public readonly List<(int Phase, float Amplitude)> Pulses = new List<(int Phase, float Amplitude)>();
        }

        private readonly object _lock = new object();
        private readonly List<Cycle> _cycles = new List<Cycle>();
        private readonly int _phases;
        private int _pending;
        private int _capacity = 1;

        /// <summary>
        /// phases columns over 0..360 degrees, amplitudes rows in the PRPD.
        /// </summary>
        public PRPSBufferOnline(int phases, int amplitudes)
        {
            _phases = phases;
            Prpd = new PRPDBufferOnline(phases, amplitudes);
        }

        /// <summary>
        /// Time the ring spans: it keeps Seconds times the power frequency cycles.
        /// </summary>
        public double Seconds { get; set; } = 2;

        public PRPDBufferOnline Prpd { get; }

        /// <summary>
        /// Adds one part of the device's data: periodPerPart cycles of the power frequency freq,
        /// part number frameCounter. cycleSelector gives a pulse's running cycle number (the
        /// part's first cycle is frameCounter times periodPerPart); pulses of other parts are
        /// dropped. A cycle keeps per phase column its peak amplitude: the largest value, or when
        /// bipolar the largest magnitude with its sign. The oldest cycles leave the ring.
        /// </summary>
        public void Append<T>(float periodPerPart, float freq, int frameCounter, List<T> items, Func<T, float> ampSelector,
            Func<T, float> phaseSelector, Func<T, int> cycleSelector, bool bipolar)
        {
            var count = (int)System.Math.Ceiling(periodPerPart);
            var first = frameCounter * count;
            var part = new Cycle[System.Math.Max(0, count)];
            for (var i = 0; i < part.Length; i++)
            {
                part[i] = new Cycle { Peaks = new float[_phases] };
                for (var x = 0; x < _phases; x++)
                    part[i].Peaks[x] = float.NaN;
            }

            foreach (var item in items)
            {
                var c = cycleSelector(item) - first;
                if (c < 0 || c >= part.Length)
                    continue;
                var phase = phaseSelector(item) % 360f;
                if (phase < 0)
                    phase += 360f;
                var x = System.Math.Min(_phases - 1, (int)(phase / 360f * _phases));
                var amp = ampSelector(item);
                var peak = part[c].Peaks[x];
                if (float.IsNaN(peak) || (bipolar ? System.Math.Abs(amp) > System.Math.Abs(peak) : amp > peak))
                    part[c].Peaks[x] = amp;
                part[c].Pulses.Add((x, amp));
            }

            lock (_lock)
            {
                _capacity = System.Math.Max(1, (int)System.Math.Round(Seconds * freq));
                _cycles.AddRange(part);
                _pending += part.Length;
                if (_cycles.Count > _capacity)
                    _cycles.RemoveRange(0, _cycles.Count - _capacity);
                _pending = System.Math.Min(_pending, _cycles.Count);
            }
        }

        /// <summary>
        /// Hands out at most maxCycles of the cycles appended since the last Get, oldest first;
        /// the rest wait for the next Get, so a part that arrives at once scrolls in over several
        /// frames. The range and the PRPD cover the whole ring; bipolar makes the range symmetric.
        /// </summary>
        public PRPSBufferOnlineItem Get(bool bipolar, int maxCycles = 10)
        {
            lock (_lock)
            {
                var take = System.Math.Max(0, System.Math.Min(_pending, maxCycles));
                var start = _cycles.Count - _pending;
                var cycles = new List<float[]>(take);
                for (var i = start; i < start + take; i++)
                    cycles.Add((float[])_cycles[i].Peaks.Clone());
                _pending -= take;

                var pulses = _cycles.SelectMany(c => c.Pulses).ToList();
                var any = pulses.Count > 0;
                Prpd.GetRange(any, any ? pulses.Min(p => p.Amplitude) : 0, any ? pulses.Max(p => p.Amplitude) : 0, bipolar,
                    out var min, out var max);

                return new PRPSBufferOnlineItem
                {
                    Cycles = cycles,
                    Min = min,
                    Max = max,
                    CycleCount = _capacity,
                    Prpd = Prpd.Create(pulses, min, max)
                };
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                _cycles.Clear();
                _pending = 0;
            }
        }
    }
}
