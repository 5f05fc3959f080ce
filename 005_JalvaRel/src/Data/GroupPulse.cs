/*
 * Wraps a typed source with its sample array and sample step, and exposes the source as a plain
 * object through IGroupPulse; Min and Max are settable bounds.
 */
namespace JalvaRel.Data
{
    public class GroupPulse<T> : IGroupPulse
    {
        public GroupPulse(T source, double[] waveform, double dt)
        {
            this.Source = source;
            this.Waveform = waveform;
            this.Dt = dt;
        }

        public T Source { get; }

        public double[] Waveform { get; }

        public double Min { get; set; }

        public double Max { get; set; }

        public double Dt { get; }

        object IGroupPulse.Source => this.Source;

        /// <summary>
        /// Maps value linearly from [min, max] onto [minScale, maxScale] and clamps the result to
        /// that range. When max equals min the division gives NaN or infinity, which falls back to
        /// minScale. Example: 5 in [0, 10] onto [0, 255] gives 127.5.
        /// </summary>
        internal static double Scale(double value, double min, double max, double minScale, double maxScale)
        {
            var v = minScale + (value - min) / (max - min) * (maxScale - minScale);
            if (double.IsNaN(v) || double.IsInfinity(v))
            {
                return minScale;
            }
            if (v < minScale)
            {
                return minScale;
            }
            if (v > maxScale)
            {
                return maxScale;
            }
            return v;
        }
    }
}
