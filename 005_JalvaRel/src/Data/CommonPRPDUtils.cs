using System;

namespace JalvaRel.Data
{
    /// <summary>
    /// Re-bins the amplitude axis (second index) of a PRPD count matrix between a linear and a
    /// logarithmic scale. Counts are moved, never created or lost.
    /// </summary>
    public static class CommonPRPDUtils
    {
        /// <summary>
        /// The matrix has a linear bipolar axis from min to max. It is re-binned in place onto a
        /// bipolar log axis: a value a sits at sign(a)·log10(1 + |a|/zeroLevel), and the new axis runs
        /// from -L to L with L that of the larger of |min| and |max|.
        /// </summary>
        public static void LogarithmicConversionBipolar(uint[,] data, double min, double max, out double newMin, out double newMax, double zeroLevel)
        {
            Func<double, double> toLog = a => Math.Sign(a) * Math.Log10(1 + Math.Abs(a) / zeroLevel);
            newMax = toLog(Math.Max(Math.Abs(min), Math.Abs(max)));
            newMin = -newMax;
            var result = Rebin(data, min, max, newMin, newMax, toLog);
            Array.Copy(result, data, data.Length);
        }

        /// <summary>
        /// The matrix has a logarithmic axis from min to max; returns it re-binned onto the linear
        /// axis from toLinear(min) to toLinear(max). toLog is the inverse of toLinear.
        /// </summary>
        public static uint[,] LogarithmicConversionFromLog(uint[,] data, double min, double max, Func<double, double> toLinear,
            Func<double, double> toLog, out double newMin, out double newMax)
        {
            newMin = toLinear(min);
            newMax = toLinear(max);
            return Rebin(data, min, max, newMin, newMax, toLinear);
        }

        private static uint[,] Rebin(uint[,] data, double min, double max, double newMin, double newMax, Func<double, double> map)
        {
            var mx = data.GetLength(0);
            var my = data.GetLength(1);
            var result = new uint[mx, my];
            for (var y = 0; y < my; y++)
            {
                var value = map(min + (y + 0.5) * (max - min) / my);
                var newY = (int)Math.Floor((value - newMin) / (newMax - newMin) * my);
                if (double.IsNaN(value) || newMax == newMin)
                    newY = y;
                newY = Math.Max(0, Math.Min(my - 1, newY));
                for (var x = 0; x < mx; x++)
                    result[x, newY] += data[x, y];
            }
            return result;
        }
    }
}
