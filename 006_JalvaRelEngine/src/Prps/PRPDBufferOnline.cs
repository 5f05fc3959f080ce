using System.Collections.Generic;

namespace JalvaRel.Engine.Prps
{
    /// <summary>
    /// The amplitude range and PRPD histogram of a PRPS buffer. With CheckForcedMinMax the range
    /// is ForcedMin..ForcedMax widened to the amplitudes seen; without it the range is exactly
    /// ForcedMin..ForcedMax and pulses outside it count in the bottom or top row.
    /// </summary>
    public class PRPDBufferOnline
    {
        public PRPDBufferOnline(int mx, int my)
        {
            MX = mx;
            MY = my;
        }

        public int MX { get; }

        public int MY { get; }

        public float ForcedMin { get; set; }

        public float ForcedMax { get; set; }

        public bool CheckForcedMinMax { get; set; }

        /// <summary>
        /// Bipolar makes the range symmetric about zero, from the larger magnitude of its bounds:
        /// -3..8 gives -8..8.
        /// </summary>
        internal void GetRange(bool any, float seenMin, float seenMax, bool bipolar, out float min, out float max)
        {
            min = ForcedMin;
            max = ForcedMax;
            if (CheckForcedMinMax && any)
            {
                min = System.Math.Min(min, seenMin);
                max = System.Math.Max(max, seenMax);
            }
            if (bipolar)
            {
                max = System.Math.Max(System.Math.Abs(min), System.Math.Abs(max));
                min = -max;
            }
        }

        /// <summary>
        /// Counts pulses given as (phase column, amplitude) into a new histogram over min..max.
        /// </summary>
        internal PRPDBufferOnlineItem Create(IEnumerable<(int Phase, float Amplitude)> pulses, float min, float max)
        {
            var item = new PRPDBufferOnlineItem(MX, MY, min, max);
            foreach (var pulse in pulses)
            {
                var y = max > min ? (int)System.Math.Round((pulse.Amplitude - min) / (max - min) * (MY - 1)) : 0;
                y = System.Math.Max(0, System.Math.Min(MY - 1, y));
                if (item.PRPD[pulse.Phase, y] < ushort.MaxValue)
                    item.PRPD[pulse.Phase, y]++;
                item.MaxCount = System.Math.Max(item.MaxCount, item.PRPD[pulse.Phase, y]);
            }
            return item;
        }
    }
}
