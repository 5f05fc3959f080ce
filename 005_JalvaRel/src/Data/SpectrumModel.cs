/*
 * Carries the waveform, the sample step and the amplitude factor that PulseSpecrumTools reads for
 * its FFT and wavelet computations; the factor defaults to 1000.
 */
namespace JalvaRel.Data
{
    public class SpectrumModel
    {
        public double[] Waveform { get; set; }

        public double Dt { get; set; }

        public double AmpFactor { get; set; } = 1000.0;

        public string YAxisUnits { get; set; }
    }
}
