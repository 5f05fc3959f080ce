namespace netExtensionLib.Wavelet.Utils
{
    /// <summary>
    /// Wavelet power of a signal: FreqTimeMatrix[scale, sample] holds the magnitude of the
    /// coefficient.
    /// </summary>
    public class CWTSignalProcessorResult
    {
        public double[,] FreqTimeMatrix { get; set; }
    }
}
