/*
 * Carries one channel's FIR filter settings: the filter type, the float parameters F1 and F2, a DC
 * gain and the tap values.
 */
namespace JalvaRel.IO.F73
{
    public class DigitalFilterSettings
    {
        public ushort Channel { get; set; }

        public FirFilterType FilterType { get; set; }

        public float F1 { get; set; }

        public float F2 { get; set; }

        public ushort DCGain { get; set; }

        public ushort[] Taps { get; set; }
    }
}
