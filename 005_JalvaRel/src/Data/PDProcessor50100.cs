using System;
using System.Linq;
using netExtensionLib.CustomMath;

namespace JalvaRel.Data
{
    /// <summary>
    /// Mains-harmonic content of a PRPD pattern. The phase profile (pulse counts per phase column
    /// over one period) is expanded into harmonics: component 0 is its mean, component k its
    /// amplitude at k times the mains frequency. The 50 and 100 parts are components 1 and 2 relative
    /// to the mean; below the threshold they are reported as 0.
    /// </summary>
    public static class PDProcessor50100
    {
        public class Component
        {
            public Component(double magnitude)
            {
                Magnitude = magnitude;
            }

            public double Magnitude { get; }
        }

        public class Result
        {
            /// <summary>
            /// Phase profile: counts per phase column.
            /// </summary>
            public double[] Source { get; set; }

            public Component[] Components { get; set; }

            public double Percent50 { get; set; }

            public double Percent100 { get; set; }
        }

        /// <summary>
        /// The matrix is indexed [phase column, amplitude row] and covers one period of freq.
        /// </summary>
        public static Result ProcessMatrix(uint[,] matrix, double freq, double threshold)
        {
            var source = Profile(matrix, false);
            var n = source.Length;
            var components = new Component[n / 2 + 1];
            for (var k = 0; k < components.Length; k++)
            {
                double re = 0, im = 0;
                for (var i = 0; i < n; i++)
                {
                    re += source[i] * Math.Cos(2 * Math.PI * k * i / n);
                    im -= source[i] * Math.Sin(2 * Math.PI * k * i / n);
                }
                var magnitude = Math.Sqrt(re * re + im * im) / n;
                components[k] = new Component(k == 0 ? magnitude : 2 * magnitude);
            }
            var mean = components[0].Magnitude;
            var p50 = mean > 0 && components.Length > 1 ? components[1].Magnitude / mean : 0;
            var p100 = mean > 0 && components.Length > 2 ? components[2].Magnitude / mean : 0;
            return new Result
            {
                Source = source,
                Components = components,
                Percent50 = p50 >= threshold ? p50 : 0,
                Percent100 = p100 >= threshold ? p100 : 0
            };
        }

        public static Result Calculate(IPdMatrix matrix, double threshold)
        {
            var data = new uint[matrix.Mx, matrix.My];
            foreach (var item in matrix.Items)
                data[item.X, item.Y] += (uint)item.Count;
            return ProcessMatrix(data, matrix.Freq, threshold);
        }

        /// <summary>
        /// Magnitude spectrum (|X|/size) of the phase profile repeated over periods periods and
        /// resampled to size points (a power of two): bin 0 is the mean, bin periods the mains
        /// frequency and bin 2·periods its second harmonic. weighted counts each pulse by its
        /// amplitude row (1-based).
        /// </summary>
        public static double[] Spectrum(uint[,] matrix, int size, int periods, bool weighted)
        {
            var profile = Profile(matrix, weighted);
            var data = new Complex[size];
            var perPeriod = (double)size / periods;
            for (var i = 0; i < size; i++)
            {
                var column = (int)((i % perPeriod) / perPeriod * profile.Length);
                data[i] = new Complex(profile[Math.Min(column, profile.Length - 1)], 0);
            }
            FourierTransform.FFT(data, FourierTransform.Direction.Forward);
            return data.Select(c => c.Magnitude).ToArray();
        }

        public static double Scale(double value, double min, double max, double minScale, double maxScale)
        {
            var result = minScale + (value - min) / (max - min) * (maxScale - minScale);
            if (double.IsNaN(result) || double.IsInfinity(result))
                return minScale;
            return Math.Max(minScale, Math.Min(maxScale, result));
        }

        private static double[] Profile(uint[,] matrix, bool weighted)
        {
            var mx = matrix.GetLength(0);
            var my = matrix.GetLength(1);
            var profile = new double[mx];
            for (var x = 0; x < mx; x++)
                for (var y = 0; y < my; y++)
                    profile[x] += matrix[x, y] * (weighted ? y + 1 : 1);
            return profile;
        }
    }
}
