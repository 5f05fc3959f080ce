using netExtensionLib.CustomMath;

namespace netExtensionLib.Wavelet.Utils
{
    /// <summary>
    /// Continuous wavelet transform with the Morlet wavelet (ω0 = 6), computed through the FFT as
    /// in Torrence and Compo: scales S0·2^(j·Dj) for j = 0..J, J = log2(N·Dt/S0)/Dj. Process runs the
    /// transform, Forward returns its result.
    /// </summary>
    public class CWTSignalProcessor
    {
        private readonly double[] _source;
        private readonly bool _removeMean;
        private CWTSignalProcessorResult _result;

        public CWTSignalProcessor(double[] source, double dt, bool removeMean)
        {
            _source = source;
            _removeMean = removeMean;
            Settings.Dt = dt;
        }

        public CWTSettings Settings { get; } = new CWTSettings();

        public void Process()
        {
            var n = _source.Length;
            var dt = Settings.Dt;
            var s0 = Settings.S0 > 0 ? Settings.S0 : 2 * dt;
            var count = (int)(System.Math.Log(n * dt / s0, 2) / Settings.Dj) + 1;
            if (count < 1)
                count = 1;
            Settings.CwtLenght = count;

            var size = 1;
            while (size < n)
                size <<= 1;
            var mean = 0.0;
            if (_removeMean && n > 0)
            {
                foreach (var v in _source)
                    mean += v;
                mean /= n;
            }
            var spectrum = new Complex[size];
            for (var i = 0; i < n; i++)
                spectrum[i] = new Complex(_source[i] - mean, 0);
            FourierTransform.FFT(spectrum, FourierTransform.Direction.Forward);

            var matrix = new double[count, n];
            var work = new Complex[size];
            for (var j = 0; j < count; j++)
            {
                var scale = s0 * System.Math.Pow(2, j * Settings.Dj);
                var norm = System.Math.Sqrt(2 * System.Math.PI * scale / dt) * System.Math.Pow(System.Math.PI, -0.25);
                for (var k = 0; k < size; k++)
                {
                    var omega = 2 * System.Math.PI * (k <= size / 2 ? k : k - size) / (size * dt);
                    var daughter = omega > 0 ? norm * System.Math.Exp(-0.5 * System.Math.Pow(scale * omega - 6, 2)) : 0;
                    work[k] = new Complex(spectrum[k].Re * daughter, spectrum[k].Im * daughter);
                }
                FourierTransform.FFT(work, FourierTransform.Direction.Backward);
                for (var i = 0; i < n; i++)
                    matrix[j, i] = work[i].Magnitude;
            }
            _result = new CWTSignalProcessorResult { FreqTimeMatrix = matrix };
        }

        public CWTSignalProcessorResult Forward()
        {
            return _result;
        }
    }
}
