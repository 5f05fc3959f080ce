/*
 * Computes the frequency content of a pulse waveform in two ways. The first is a windowed FFT
 * magnitude spectrum with its peak frequency. The second is a continuous wavelet transform whose
 * frequency-time matrix can be mirrored and converted to absolute values. The async wrappers run
 * either computation on the thread pool. The only state kept between calls is a concurrent cache
 * of Blackman-Harris windows keyed by length. Current provides one shared instance.
 */
using netExtensionLib.CustomMath;
using netExtensionLib.Wavelet.Utils;

using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace JalvaRel.Data
{
    public class PulseSpecrumTools
    {
        public class FFTResult
        {
            public double[] Result { get; set; }

            public double Step { get; set; }

            public double MaxMHZ { get; set; }
        }

        public class CWTResult
        {
            public CWTSignalProcessorResult Result { get; set; }

            public double FMin { get; set; }

            public double FMax { get; set; }

            public double MaxMHZ { get; set; }

            public double[,] Matrix { get; set; }
        }

        /// <summary>
        /// Tiles the waveform MULTIPY times and zero-pads it to the next power of two. It then
        /// applies a Blackman-Harris window, runs a forward FFT and writes the scaled magnitudes
        /// back into source. Example: 1000 samples with MULTIPY 1 become 1024, and the last 24 are
        /// zeros.
        /// </summary>
        private FFTResult GetSpectrum(SpectrumModel model)
        {
            var tmp = model.Waveform;

            var multiplSource = new double[tmp.Length * MULTIPY];
            var ind = 0;
            // The tiled array is an exact multiple of the waveform length, so the last copy always
            // fits.
            while (ind < multiplSource.Length)
            {
                tmp.CopyTo(multiplSource, ind);
                ind += tmp.Length;
            }

            int len = 0;
            // Finds the smallest power of two, starting from 2, that holds the tiled data.
            for (int k = 1; k < 30; k++)
            {
                len = (int)Math.Pow(2, k);
                if (len >= (multiplSource.Length))
                    break;
            }
            double[] source = multiplSource;
            if (multiplSource.Length != len)
            {
                source = new double[len];
                multiplSource.CopyTo(source, 0);
            }
            // Two threads may both build the window for the same length; TryAdd keeps the first
            // one stored, and each thread still uses a correct window.
            if (!this.WINDOWS.TryGetValue(source.Length, out float[] window))
            {
                window = VecBuildBlackmanHarrisWindow(source.Length);
                this.WINDOWS.TryAdd(source.Length, window);
            }
            for (int i = 0; i < source.Length; i++)
            {
                source[i] *= window[i];
            }

            Complex[] y = new Complex[source.Length];
            for (int i = 0; i < source.Length; i++)
            {
                y[i] = new Complex(source[i], 0);
            }

            // The transform result is read back from y, not from source.
            FourierTransform.FFT(y, FourierTransform.Direction.Forward);

            var Dt = model.Dt;
            // With Dt in nanoseconds this is the bin width in Hz. Example: Dt 10 over 1024 points
            // gives 1e8 / 1024, about 97,656 Hz per bin.
            double Dv = 1 / Dt * 1000000000.0 / source.Length;

            source[0] = 0;
            double maxMagnitude = 0;
            double maxFreq = 0;
            for (int i = 1; i < source.Length; i++)
            {
                var fr = i * Dv;
                // Bins below 0.2 MHz are left out of the magnitude computation and the peak
                // search.
                if (fr / 1000000.0 < 0.2)
                {
                    continue;
                }
                source[i] = y[i].Magnitude * model.AmpFactor * 2 * 1.97;
                // The peak search stops at half the length, because for real input the upper half
                // of the spectrum mirrors the lower half.
                if (source[i] > maxMagnitude && i < source.Length / 2)
                {
                    maxMagnitude = source[i];
                    maxFreq = i * Dv;
                }
            }

            return new FFTResult() { Step = Dv, Result = source, MaxMHZ = maxFreq / 1000000.0 };
        }

        private CWTResult GetCwt(SpectrumModel model)
        {
            var tmp = model.Waveform;
            var dt = model.Dt;
            return GetCwt(tmp, dt, true);
        }

        /// <summary>
        /// Runs the wavelet processor with scale step Dj 0.15 and smallest scale dt / 4. It scans
        /// the frequency-time matrix for the largest absolute value and keeps only that value's
        /// column index. MaxMHZ is then GetFreq of CwtLenght minus that column. Because max starts
        /// at 0, an all-zero matrix leaves the column at 0, and MaxMHZ equals FMax.
        /// </summary>
        public static CWTResult GetCwt(double[] source, double dt, bool convertMatrix)
        {
            var cwt = new CWTSignalProcessor(source, dt, true);
            cwt.Settings.Dt = dt;
            cwt.Settings.Dj = 0.15;
            cwt.Settings.S0 = dt / 4.0;
            cwt.Process();
            var result = cwt.Forward();

            var r = new CWTResult() { Result = result };
            var m = r.Result.FreqTimeMatrix.GetLength(0);
            var n = r.Result.FreqTimeMatrix.GetLength(1);

            double max = 0;
            double maxPoss = 0;
            for (int i = 0; i < m; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    var d = Math.Abs(r.Result.FreqTimeMatrix[i, j]);
                    if (d > max)
                    {
                        max = d;
                        maxPoss = j;
                    }
                }
            }

            r.FMin = GetFreq(0, dt);
            r.FMax = GetFreq(cwt.Settings.CwtLenght, dt);
            r.MaxMHZ = GetFreq(cwt.Settings.CwtLenght - maxPoss, dt);

            // When convertMatrix is false, Matrix stays null.
            if (convertMatrix)
            {
                r.Matrix = Reverse(r.Result.FreqTimeMatrix, dt);
            }
            return r;
        }

        /// <summary>
        /// Computes exp((x − 22) / 9.5464). Example: x = 22 gives 1, and x = 0 gives about 0.0998.
        /// </summary>
        private static double ToLinear(double x)
        {
            return Math.Pow(Math.E, (x - 22.0000) / (9.5464));
        }

        private static double ToLog(double x)
        {
            return (9.5464) * Math.Log(x) + 22.0000;
        }

        /// <summary>
        /// Passes the index through ToLinear and scales it by 25 / dt. Example: index 22 gives
        /// exactly 25 / dt.
        /// </summary>
        public static double GetFreq(double index, double dt)
        {
            return ToLinear(index) * (25.0 / dt);
        }

        /// <summary>
        /// Clamped linear mapping with the same rules as GroupPulse.Scale: NaN or infinite results,
        /// as when max equals min, return minScale.
        /// </summary>
        public static double Scale(double value, double min, double max, double minScale, double maxScale)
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

        /// <summary>
        /// Mirrors each row left to right and takes absolute values. Column j moves to n − 1 − j,
        /// so with n = 4, column 0 lands at 3.
        /// </summary>
        private static double[,] Reverse(double[,] data, double dt)
        {
            var m = data.GetLength(0);
            var n = data.GetLength(1);

            var result = new double[m, n];
            for (int i = 0; i < m; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    result[i, n - 1 - j] = Math.Abs(data[i, j]);
                }
            }

            return result;
        }

        /// <summary>
        /// Runs the CPU-bound FFT work on the thread pool so the caller can await it.
        /// </summary>
        public async Task<FFTResult> GetSpectrumAsync(SpectrumModel model)
        {
            return await Task.Run(() => GetSpectrum(model));
        }

        public async Task<CWTResult> GetCWTAsync(SpectrumModel model)
        {
            return await Task.Run(() => this.GetCwt(model));
        }

        /// <summary>
        /// Number of back-to-back copies of the waveform placed before padding; at 1 the waveform
        /// is used once.
        /// </summary>
        private int MULTIPY = 1;

        /// <summary>
        /// Keys are the padded FFT lengths, which are powers of two.
        /// </summary>
        private readonly ConcurrentDictionary<int, float[]> WINDOWS
            = new ConcurrentDictionary<int, float[]>();

        /// <summary>
        /// Uses four-term Blackman-Harris coefficients. Dividing by len − 1 makes the window
        /// symmetric, and both ends come to 0.35875 − 0.48829 + 0.14128 − 0.01168 = 0.00006.
        /// </summary>
        private static float[] VecBuildBlackmanHarrisWindow(int len)
        {
            var window = new float[len];
            for (var i = 0; i < window.Length; i += 1)
            {
                window[i] = (float)(
                    0.35875f -
                    0.48829f * Math.Cos(2 * Math.PI * i / (window.Length - 1)) +
                    0.14128f * Math.Cos(4 * Math.PI * i / (window.Length - 1)) -
                    0.01168f * Math.Cos(6 * Math.PI * i / (window.Length - 1)));
            }
            return window;
        }

        /// <summary>
        /// One shared instance, so every caller that uses it reuses the same window cache.
        /// </summary>
        public static PulseSpecrumTools Current { get; } = new PulseSpecrumTools();
    }
}
