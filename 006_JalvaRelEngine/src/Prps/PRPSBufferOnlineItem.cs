using System.Collections.Generic;

namespace JalvaRel.Engine.Prps
{
    /// <summary>
    /// What one Get hands out: the cycles not handed out before, oldest first, each the peak
    /// amplitude per phase column (NaN where the cycle had no pulse); the amplitude range they are
    /// to be drawn in; the number of cycles the ring holds; and the PRPD of the whole ring.
    /// </summary>
    public class PRPSBufferOnlineItem
    {
        public IReadOnlyList<float[]> Cycles { get; internal set; }

        public float Min { get; internal set; }

        public float Max { get; internal set; }

        public int CycleCount { get; internal set; }

        public PRPDBufferOnlineItem Prpd { get; internal set; }
    }
}
