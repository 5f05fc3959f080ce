/*
 * Holds a pulse together with its nearby relative pulses. It copies scalar fields and waveform Y
 * values from an IComplexPulse, and lazily builds a combined waveform in which each member's
 * samples start at an offset set by its arrival time. Eight IComplexPulse members return fixed
 * zeros. The combined waveform is cached on the first SourceSum read or CheckSumSource call.
 * Relatives added afterwards are not reflected until SourceSum is set to null or replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace JalvaRel.Data
{
    public class RelativePulseGroup : IComplexPulse
    {
        /// <summary>
        /// Converts arrival-time differences to sample offsets: a difference of 0.00002 gives
        /// offset 2.
        /// </summary>
        private static readonly double FACTOR = Math.Pow(10, 5);

        private double[] _sourceSum;

        public List<RelativePulseGroup> Relatives { get; } = new List<RelativePulseGroup>();

        public double ActualAmplitude { get; set; }

        public double Phase { get; set; }

        public double TimeOfArrival { get; set; }

        public double Delay { get; set; }

        public double ActualTimeOfArrival { get; set; }

        public double[] Source { get; set; }

        /// <summary>
        /// Copies amplitude, both arrival times, phase and owner, but not Delay, AdditionalShift or
        /// FilterState. The waveform is copied only when the pulse also implements IPulseSource;
        /// otherwise Source stays null.
        /// </summary>
        public static RelativePulseGroup FromPulse(IComplexPulse pulse)
        {
            var res = new RelativePulseGroup()
            {
                ActualAmplitude = pulse.ActualAmplitude,
                TimeOfArrival = pulse.TimeOfArrival,
                ActualTimeOfArrival = pulse.ActualTimeOfArrival,
                Phase = pulse.Phase,
                Owner = pulse.Owner
            };

            if (pulse is IPulseSource s)
            {
                res.Source = new double[s.Points.Count];
                for (int i = 0; i < s.Points.Count; i++)
                {
                    res.Source[i] = s.Points[i].Y;
                }
            }

            return res;
        }

        /// <summary>
        /// Yields this group first, then its direct relatives; relatives of relatives are not
        /// walked.
        /// </summary>
        public IEnumerable<RelativePulseGroup> All
        {
            get
            {
                yield return this;
                foreach (var group in this.Relatives)
                {
                    yield return group;
                }
            }
        }

        public double[] SourceSum
        {
            get
            {
                CheckSumSource();
                return _sourceSum;
            }
            set { _sourceSum = value; }
        }

        public ushort Polarity => 0;

        public ushort PDChannel => 0;

        public float PosFreq => 0;

        public float NegFreq => 0;

        public float TimeDelay => 0;

        public float Duration => 0;

        public ushort TriggerDelayHF => 0;

        public ushort TriggerDelayUHF => 0;

        public IPdChannel<IComplexPulse> Owner { get; set; }

        public double AdditionalShift { get; set; }

        public FilterState FilterState { get; set; }

        /// <summary>
        /// Any exception from GetSource is swallowed and leaves _sourceSum null, so the next call
        /// tries again.
        /// </summary>
        public void CheckSumSource()
        {
            try
            {
                if (_sourceSum == null)
                {
                    _sourceSum = GetSource();
                }
            }
            catch { }
        }

        /// <summary>
        /// Without its own Source this returns a two-sample zero array, even when relatives have
        /// data. With relatives, members are sorted by TimeOfArrival, and each member's samples are
        /// written from (its time − earliest time) × FACTOR onward. Where members overlap, later
        /// ones overwrite earlier ones.
        /// </summary>
        private double[] GetSource()
        {
            if (Source == null)
            {
                return new double[2];
            }

            if (Relatives != null && Relatives.Count > 0)
            {
                var sources = this.All.OrderBy(a => a.TimeOfArrival).ToArray();
                var deltas = new double[sources.Length];
                for (int i = 0; i < deltas.Length; i++)
                {
                    deltas[i] = (sources[i].TimeOfArrival - sources[0].TimeOfArrival) * FACTOR;
                }
                // The length reaches the end of the latest member. Example: offsets 0 and 30, with
                // the latest member holding 100 samples, give 130. An earlier member that is
                // longer can run past this length, and its tail is dropped by the s < length
                // check.
                var length = (int)deltas[deltas.Length - 1] + sources[sources.Length - 1].Source.Length;
                // Above 262140 samples the merge is abandoned and only this group's own waveform
                // is returned.
                if (length > 262140)
                {

                    return Source;
                }
                var result = new double[length];
                int index = 0;
                int sampleIndex = 0;
                // Moves to the next member in time order once the current member's samples run
                // out.
                while (index < deltas.Length)
                {
                    if (sampleIndex >= sources[index].Source.Length)
                    {
                        sampleIndex = 0;
                        index++;
                        continue;
                    }
                    // Fractional offsets are truncated toward zero, so 2.9 becomes 2.
                    int s = (int)(deltas[index] + sampleIndex);
                    if (s < length)
                    {
                        result[s] = sources[index].Source[sampleIndex];
                    }
                    sampleIndex++;
                }
                return result;
            }
            return Source;
        }

        public override string ToString()
        {
            return $"Relatives: {this.Relatives.Count}";
        }
    }
}
