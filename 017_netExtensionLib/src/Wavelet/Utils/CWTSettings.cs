namespace netExtensionLib.Wavelet.Utils
{
    /// <summary>
    /// Scales of a continuous wavelet transform: sample step Dt, scale step Dj (in octaves) and the
    /// smallest scale S0 (0 means 2·Dt). CwtLenght is the number of scales of the last run.
    /// </summary>
    public class CWTSettings
    {
        public double Dt { get; set; } = 1;

        public double Dj { get; set; } = 0.25;

        public double S0 { get; set; }

        public int CwtLenght { get; set; }
    }
}
