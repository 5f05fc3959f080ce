/*
 * Keeps pulses of one type and a running sample-by-sample total of their waveforms, and derives
 * the mean waveform from that total only when it is read. A group starts from one pulse and grows
 * through Accumulate. The Sum array also serves as the lock that guards the total, the item list
 * and the cached average. Each Accumulate clears the cache, so the next Average read recomputes it
 * with the new count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalvaRel.Data
{

    public class PulseGroup<T> : IPulseGroup
    {
        public List<IGroupPulse> Items { get; } = new List<IGroupPulse>();

        /// <summary>
        /// Sum is a copy of the seed waveform, so its length is fixed by the first pulse. Later
        /// waveforms may be shorter, in which case only their leading samples are added. A longer
        /// waveform makes Accumulate index past the end of Sum and throw IndexOutOfRangeException.
        /// </summary>
        public PulseGroup(GroupPulse<T> pulse)
        {
            this.ItemType = typeof(T);
            this.Source = pulse;
            this.Dt = pulse.Dt;
            this.Sum = new double[pulse.Waveform.Length];
            for (int i = 0; i < pulse.Waveform.Length; i++)
            {
                this.Sum[i] = pulse.Waveform[i];
            }
            this.Items.Add(pulse);
        }

        public Type ItemType { get; }

        public void Accumulate(IGroupPulse pulse)
        {
            lock (this.Sum)
            {
                for (int i = 0; i < pulse.Waveform.Length; i++)
                {
                    this.Sum[i] += pulse.Waveform[i];
                }
                this.Items.Add(pulse);
                _average = null;
            }
        }

        public IPulseGroup HighAmpPulses { get; set; }

        /// <summary>
        /// Ranks members by the selector's amplitude, largest first, and seeds a new group with the
        /// top pulse. It then adds only the pulses whose amplitude exceeds threshold times that
        /// peak. Example: a peak of 10 with the default 0.2 keeps the pulses above 2.
        /// </summary>
        public IPulseGroup GetPulsesWithHighAmp(Func<IGroupPulse, double> unipolarAmpSelector, double threshold = 0.2)
        {
            PulseGroup<T> grp = null;
            double min = 0;
            foreach (var item in this.Items.Select(j => new { A = unipolarAmpSelector(j), P = j }).OrderByDescending(j => j.A))
            {
                if (grp == null)
                {
                    grp = new PulseGroup<T>(item.P as GroupPulse<T>);
                    min = item.A * threshold;
                }
                else
                {
                    if (item.A > min)
                    {
                        grp.Accumulate(item.P);
                    }
                }
            }
            return grp;
        }

        double[] _average;
        public double[] Sum { get; }

        public double[] Average
        {
            get
            {
                lock (this.Sum)
                {
                    if (this._average == null)
                    {
                        this._average = new double[this.Sum.Length];
                        for (int i = 0; i < this.Sum.Length; i++)
                        {
                            // The constructor adds the seed pulse, so the count starts at one.
                            this._average[i] = this.Sum[i] / this.Items.Count;
                        }
                    }
                    return _average;
                }
            }
        }

        public object Source { get; private set; }

        public double Dt { get; set; }

        public override string ToString()
        {
            return $"Count={this.Items.Count()}";
        }
    }
}
