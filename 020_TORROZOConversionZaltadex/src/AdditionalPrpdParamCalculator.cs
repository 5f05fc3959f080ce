using System;
using JalvaRel.Data;
using JalvaRel.Data.CommonDataModel;

namespace TORROZO.Conversion.Zaltadex
{
    /// <summary>
    /// Feature values of an acoustic PRPD (in the matrix's dB unit): peak, RMS and the 50 Hz and
    /// 100 Hz components of the phase profile.
    /// </summary>
    public class AdditionalPrpdParams
    {
        public double Peak { get; set; }
        public double Rms { get; set; }
        public double P50 { get; set; }
        public double P100 { get; set; }
    }

    public static class AdditionalPrpdParamCalculator
    {
        /// <summary>
        /// Rows of the matrix span Header.Min..Header.Max in dB; the values are averaged as linear
        /// amplitudes, each cell weighted by its count. P50 and P100 are the peak times the ratio of
        /// the profile's 50 Hz / 100 Hz spectral lines to its mean, kept between the floor and the
        /// peak.
        /// </summary>
        public static AdditionalPrpdParams Calculate(TransportMatrix source)
        {
            var data = source.Data;
            var mx = data.GetLength(0);
            var my = data.GetLength(1);
            double sum2 = 0, peak = 0;
            long count = 0;
            for (var x = 0; x < mx; x++)
            {
                for (var y = 0; y < my; y++)
                {
                    var c = data[x, y];
                    if (c == 0)
                        continue;
                    var amp = PDProcessor50100.Scale(y, 0, my - 1, source.Header.Min, source.Header.Max);
                    var linear = Math.Pow(10, amp / 20);
                    if (linear > peak)
                        peak = linear;
                    sum2 += linear * linear * c;
                    count += c;
                }
            }

            var result = new AdditionalPrpdParams();
            if (count == 0)
            {
                result.Peak = result.Rms = result.P50 = result.P100 = source.Header.Min;
                return result;
            }

            var spectrum = PDProcessor50100.Spectrum(data, 256, 4, false);
            var p50 = peak * spectrum[4] / spectrum[0];
            var p100 = peak * spectrum[8] / spectrum[0];

            result.Peak = 20 * Math.Log10(peak);
            result.Rms = 20 * Math.Log10(Math.Sqrt(sum2 / count));
            var floor = Math.Min(Math.Min(result.Rms, result.Peak), source.Header.Min);
            result.P50 = Math.Max(Math.Min(20 * Math.Log10(p50), result.Peak), floor);
            result.P100 = Math.Max(Math.Min(20 * Math.Log10(p100), result.Peak), floor);
            return result;
        }
    }
}
