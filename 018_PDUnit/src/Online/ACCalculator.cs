/*
 * Derives RMS, peak and two spectral amplitude figures either from a list of pulses or from a
 * stored phase/amplitude count matrix. Both Calculate overloads sum linear amplitudes, converting
 * dB values with ToLinear when GetConvertAndType says so, and fill a uint count matrix. They then
 * pass the result and matrix to CalculateSpectrum, which sets P50 and P100, applies the settings
 * factors, converts back to dB where needed and sets Max. CalculateRMS is a lighter RMS-only path,
 * and TryCalculate wraps the pulse-list Calculate so that it returns null instead of throwing.
 */
using JalvaRel.Data;
using JalvaRel.Data.TDM;
using PDUnit.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PDUnit.Online
{
    public static class ACCalculator
    {
        /// <summary>
        /// Converts a linear amplitude ratio to decibels with 20·log10, so 10 gives 20 and 1 gives
        /// 0; a value of 0 gives negative infinity.
        /// </summary>
        private static double ToLog(this double value)
        {
            return 20 * Math.Log10(value);
        }

        /// <summary>
        /// Inverse of ToLog: 20 dB gives 10 and -20 dB gives 0.1.
        /// </summary>
        private static double ToLinear(this double value)
        {
            return Math.Pow(10, value / 20);
        }

        /// <summary>
        /// Float overload of the same dB-to-linear conversion.
        /// </summary>
        private static double ToLinear(this float value)
        {
            return Math.Pow(10, value / 20);
        }

        /// <summary>
        /// Holds the four amplitude figures in one unit (dB when the measurement type converts,
        /// otherwise linear) plus the largest of them in Max.
        /// </summary>
        public class ACResult
        {
            public double Rms { get; set; }
            public double Peak { get; set; }
            public double P50 { get; set; }
            public double P100 { get; set; }
            public int Type { get; set; }

            /// <summary>
            /// Yields the figures in the fixed order Rms, Peak, P50, P100; Max and Type are not
            /// included.
            /// </summary>
            public IEnumerable<double> All()
            {
                yield return Rms;
                yield return Peak;
                yield return P50;
                yield return P100;
            }

            public int CurrentGain { get; set; } = int.MaxValue;

            public double Max { get; set; }
            /// <summary>
            /// Stores the largest of the four figures in Max; CalculateSpectrum calls it last, so
            /// Max reflects the final, possibly dB-converted values.
            /// </summary>
            public void GetMax()
            {
                Max = Rms;
                if (Peak > Max)
                {
                    Max = Peak;
                }
                if (P50 > Max)
                {
                    Max = P50;
                }
                if (P100 > Max)
                {
                    Max = P100;
                }
            }
            /// <summary>
            /// Steps currentValue up by increment until it reaches or passes Max, e.g. start 0,
            /// increment 20 and Max 45 return 60; a start already at or above Max is returned
            /// unchanged. Max is 0 until GetMax runs.
            /// </summary>
            public double MaxValue(double currentValue, double increment = 20)
            {
                while(currentValue < Max)
                {
                    currentValue += increment;
                }
                return currentValue;
            }
        }

        /// <summary>
        /// Any exception from Calculate is swallowed, so callers must check for null.
        /// </summary>
        public static ACResult TryCalculate(MonitorData pulses, AppSettings settings)
        {
            try
            {
                return Calculate(pulses, settings);
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Root mean square only: dB amplitudes are made linear, squared and averaged, and the root
        /// is converted back to dB. E.g. 0 dB and 20 dB give 1 and 10, mean square 50.5, root about
        /// 7.11, about 17.0 dB. Unlike Calculate, it applies no RmsFactor and returns NaN for no
        /// pulses.
        /// </summary>
        public static double CalculateRMS(MonitorData pulses)
        {
            double rms = 0;
            if (pulses.Pulses.Count == 0)
            {
                return double.NaN;
            }

            double d;
            bool convert;
            double min;

            GetConvertAndType(out convert, out min, pulses.MeasurementType);

            for (int p = 0; p < pulses.Pulses.Count; p++)
            {
                if (convert)
                {
                    d = pulses.Pulses[p].ActualAmplitude.ToLinear();
                }
                else
                {
                    d = Math.Abs(pulses.Pulses[p].ActualAmplitude);
                }
                rms += d * d;
            }
            rms = pulses.Pulses.Count > 0 ? Math.Sqrt(rms / pulses.Pulses.Count) : 0;
            if (convert)
            {
                rms = rms.ToLog();
            }
            return rms;
        }

        /// <summary>
        /// The first pass gathers peak, sum of squares and sum of linear amplitudes; the second
        /// bins each pulse into a 128×96 phase/amplitude matrix whose rows are scaled to that peak.
        /// No pulses returns an all-zero result.
        /// </summary>
        public static ACResult Calculate(MonitorData pulses, AppSettings settings)
        {
            var result = new ACResult();
            double rms = 0;
            double avg = 0;
            double maxamp = 0;
            if (pulses.Pulses.Count == 0)
            {
                return result;
            }

            double d;
            bool convert;
            double min;

            GetConvertAndType(out convert, out min, pulses.MeasurementType);

            for (int p = 0; p < pulses.Pulses.Count; p++)
            {
                if (convert)
                {
                    d = pulses.Pulses[p].ActualAmplitude.ToLinear();
                }
                else
                {
                    d = Math.Abs(pulses.Pulses[p].ActualAmplitude);
                }
                // maxamp must be complete before the matrix pass, since it sets the row scale
                // there.
                if (d > maxamp)
                {
                    maxamp = d;
                }
                rms += d * d;
                avg += d;
            }



            int Mx = 128;
            int My = 96;

            var matrix = new uint[Mx, My];
            for (int p = 0; p < pulses.Pulses.Count; p++)
            {
                // Phase 0..360 maps to columns 0..127 and is truncated, so phase 180 gives 63.5
                // and column 63; out-of-range phases are clamped.
                int x = (int)ScaleValue(pulses.Pulses[p].Phase, 0, 360, 0, Mx - 1);
                int y;
                if (convert)
                {
                    // The strongest pulse lands in row 95 and a zero amplitude in row 0; if maxamp
                    // is 0 the mapping yields NaN and ScaleValue returns row 0.
                    y = (int)ScaleValue(pulses.Pulses[p].ActualAmplitude.ToLinear(), 0, maxamp, 0, My - 1);
                }
                else
                {
                    y = (int)ScaleValue(Math.Abs(pulses.Pulses[p].ActualAmplitude), 0, maxamp, 0, My - 1);
                }
                matrix[x, y]++;
            }


            result.Rms = pulses.Pulses.Count > 0 ? Math.Sqrt(rms / pulses.Pulses.Count) : 0;
            result.Peak = maxamp;
            avg /= pulses.Pulses.Count;
            
            // A parent temperature of AC30 is the only case that enables the settings' 50 Hz and
            // 100 Hz correction factors.
            CalculateSpectrum(convert, result, avg, matrix, min, settings, pulses.Parent.Temperature == TEMPERATURE_SPECIAL.AC30);

            return result;
        }


        /// <summary>
        /// Cells of a stored matrix are copied into a local count matrix of the same size, and the
        /// statistics are weighted by each cell's count. The settings' FFactor50 and FFactor are
        /// never applied on this path.
        /// </summary>
        public static ACResult Calculate(PrpdSource source, AppSettings settings)
        {
            var result = new ACResult();
            var matrix = new uint[source.Matrix.Mx, source.Matrix.My];


            GetConvertAndType(out bool convert, out double min, source.Matrix.MeasurementType);



            double rms = 0;
            double avg = 0;
            double maxamp = 0;
            int count = 0;
            foreach (var item in source.Matrix.Items)
            {
                // X and Y must lie inside Mx and My, or the index throws.
                matrix[item.X, item.Y] += (uint)item.Count;
                // Each cell's row index is mapped back to an amplitude between the matrix MinAmp
                // and MaxAmp. Each cell adds its value to the sums once per pulse it holds, and
                // count grows by the cell count.
                var d = ScaleValue(item.Y, 0, source.Matrix.My - 1, source.Matrix.MinAmp, source.Matrix.MaxAmp);
                // With My 96, MinAmp -80 and MaxAmp 0, for example, row 95 maps to 0 dB (linear 1)
                // and row 0 to -80 dB.
                if (convert)
                {
                    d = d.ToLinear();
                }
                else
                {
                    d = Math.Abs(d);
                }
                if (d > maxamp)
                {
                    maxamp = d;
                }

                rms += d * d * item.Count;
                avg += d * item.Count;
                count += item.Count;
            }

            // An empty matrix gives Rms 0 and Peak 0.
            result.Rms = count > 0 ? Math.Sqrt(rms / count) : 0;
            result.Peak = maxamp;
            avg /= count;

            CalculateSpectrum(convert, result, avg, matrix, min, settings, false);

            return result;
        }

        /// <summary>
        /// UHF, dBmV and ACO_dBmkV hold dB amplitudes that are converted to linear before
        /// averaging and back afterwards; Millivolt and HF are used as linear magnitudes. The min
        /// value is the dB floor for the spectral results.
        /// </summary>
        private static void GetConvertAndType(out bool convert, out double min, MeasurementType type)
        {
            switch (type)
            {
                case MeasurementType.UHF:
                    convert = true;
                    min = -80;
                    break;
                case MeasurementType.Millivolt:
                case MeasurementType.HF:
                    convert = false;
                    min = 0;
                    break;
                case MeasurementType.dBmV:
                case MeasurementType.ACO_dBmkV:
                    convert = true;
                    min = -10;
                    break;
                // Measurement types not listed are treated as dB with a floor of 0.
                default:
                    convert = true;
                    min = 0;
                    break;
            }
        }

        /// <summary>
        /// Works on the linear Peak and Rms first: P50 and P100 are the peak scaled by the ratio of
        /// spectrum bins 4 and 8 to bin 0, and Rms is scaled by RmsFactor and capped at Peak. Only
        /// afterwards are the values converted to dB in dB mode. A null settings falls back to
        /// AppSettings.Default.
        /// </summary>
        public static void CalculateSpectrum(bool convertToLog, ACResult result, double avg, uint[,] matrix, double min, AppSettings settings, bool usef1f2Factors)
        {
            if (settings == null)
            {
                settings = AppSettings.Default;
            }

            var spectrum = PDProcessor50100.Spectrum(matrix, 256, 4, false);

            // E.g. bins 0, 4 and 8 of 200, 50 and 20 give k50 0.25 and k100 0.1, so a peak of 8
            // yields P50 2 and P100 0.8 before factors.
            var k50 = spectrum[4] / spectrum[0];
            var k100 = spectrum[8] / spectrum[0];

            result.P50 = result.Peak * k50 * (usef1f2Factors ? settings.FFactor50 : 1);
            result.P100 = result.Peak * k100 * (usef1f2Factors ? settings.FFactor : 1);
            result.Rms *= settings.RmsFactor;

            // The cap is applied in linear units, and ToLog keeps order, so in dB mode Rms also
            // stays at or below Peak.
            if(result.Rms > result.Peak)
            {
                result.Rms = result.Peak;
            }

            if (convertToLog)
            {
                result.Rms = result.Rms.ToLog();
                result.Peak = result.Peak.ToLog();

                // The floor drops to the lowest of Rms, Peak and min, and P50 and P100 are clamped
                // between it and Peak. With min -80, Peak -20 and Rms -30, a P50 whose log is -100
                // becomes -80, and a P50 of 0 (log negative infinity) also lands on -80.
                min = Math.Min(Math.Min(result.Rms, result.Peak), min);
                result.P50 = Math.Max(Math.Min(result.P50.ToLog(), result.Peak), min);
                result.P100 = Math.Max(Math.Min(result.P100.ToLog(), result.Peak), min);
            }

            result.GetMax();
        }

        /// <summary>
        /// Clamped linear map from [min,max] onto [minScale,maxScale]; a zero-width range or NaN
        /// value gives a NaN result, which returns minScale. E.g. 90 in 0..360 onto 0..127 gives
        /// 31.75.
        /// </summary>
        private static double ScaleValue(double value, double min, double max, double minScale, double maxScale)
        {
            if (value < min)
            {
                return minScale;
            }
            if (value > max)
            {
                return maxScale;
            }
            var result = minScale + (value - min) / (max - min) * (maxScale - minScale);
            if (double.IsNaN(result) || double.IsInfinity(result))
            {
                return minScale;
            }
            if (result < minScale)
            {
                return minScale;
            }
            if (result > maxScale)
            {
                return maxScale;
            }
            return result;
        }
    }
}
