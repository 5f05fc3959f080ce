using System;

namespace JalvaRel.Data.TDM
{
    /// <summary>
    /// A pulse of monitoring data as the device reports it: raw amplitude, sign, phase in degrees
    /// and the index of the period it fell in. ActualAmplitude scales it by the owner's
    /// ScaleFactor and ScaleBase.
    /// </summary>
    public class BriefPulse
    {
        public BriefPulse(MonitorData owner)
        {
            Owner = owner;
        }

        public MonitorData Owner { get; set; }

        public float Amp { get; set; }

        public bool IsNegative { get; set; }

        public float Phase { get; set; }

        public ushort SinCount { get; set; }

        public float ActualAmplitude => (float)GetAmpl(IsNegative ? -Amp : Amp, Owner.ScaleBase, Owner.ScaleFactor);

        /// <summary>
        /// The magnitude times factor plus the base, with the sign of value.
        /// </summary>
        protected virtual double GetAmpl(double value, double scaleBase, double factor)
        {
            return (Math.Abs(value) * factor + scaleBase) * (value < 0 ? -1 : 1);
        }
    }
}
