/*
 * Measures a channel's pulse amplitudes: RMS, peak, and two spectral components P50 and P100 taken
 * from a phase/amplitude histogram passed to PDProcessor50100.Spectrum. For non-HF channels
 * amplitudes are converted from dBm to volts for the arithmetic and the results back to dBm, while
 * HF amplitudes are used as absolute volts. ACResult.GetMax then records the largest figure, which
 * MaxValue can round up to a scale step.
 */
using System;
using System.Linq;
using JalvaRel.Data;

namespace JalvaRel.PdExpert
{
    public static class RmsPeakF12alculator
    {
        public class ACResult
        {
            public double Rms { get; set; }
            public double Peak { get; set; }
            public double P50 { get; set; }
            public double P100 { get; set; }
            public double Max { get; set; }

            /// <summary>
            /// Picks the largest of the four figures, compared in whatever units Calculate left
            /// them in.
            /// </summary>
            public void GetMax()
            {
                Max = Rms;
                if (Peak > Max) {
                    Max = Peak;
                }
                if (P50 > Max) {
                    Max = P50;
                }
                if (P100 > Max) {
                    Max = P100;
                }
            }

            /// <summary>
            /// Steps currentValue up by increment until it reaches Max; 0 with Max 45 and step 20
            /// returns 60, and a value already at or above Max comes back unchanged.
            /// </summary>
            public double MaxValue(double currentValue, double increment = 20.0)
            {
                while (currentValue < Max) {
                    currentValue += increment;
                }
                return currentValue;
            }
        }

        public static ACResult Calculate(PdChannel<IComplexPulse> pulses)
        {
            var result = new ACResult();

            double rms = 0;
            double f1 = 0;
            double peak = 0;
            double amp;

            // An empty channel returns all figures as 0, since GetMax is not reached.
            if (pulses.Count == 0) {
                return result;
            }

            for (int i = 0; i < pulses.Count; i++) {

                if (!pulses.IsHF) {
                    amp = pulses[i].ActualAmplitude.FromDbmsVolts();    // Convert dBm to volts
                }
                else {
                    amp = Math.Abs(pulses[i].ActualAmplitude); // HF pluses are stores in volts already.
                }

                // peak is kept in volts, because the histogram below scales amplitudes against it.
                if (amp > peak) {
                    peak = amp;
                }

                rms += amp * amp; // Вычислить суммарное квадратическое значение. En.wiki-Rms
                f1 += amp;
            }

            const int ampPartsCount = 128;
            const int phasesCount = 96;

            // The first index, 128 wide, is filled from phase and the second, 96 wide, from
            // amplitude.
            var matrix = new uint[ampPartsCount, phasesCount];

            for (int i = 0; i < pulses.Count; i++) { // Create matrix amp/phase

                // Phase 0..360 maps onto 0..127 and is truncated, so 180 lands in column 63;
                // amplitude is scaled against peak, so the strongest pulse lands in row 95, and a
                // zero peak puts every pulse in row 0.
                int x = (int)ScaleValue((double)pulses[i].Phase, 0, 360, 0, ampPartsCount - 1);
                int y;

                if (!pulses.IsHF) {
                    y = (int)ScaleValue(pulses[i].ActualAmplitude.FromDbmsVolts(), 0, peak, 0, phasesCount - 1); // Convert dBm to volts
                }
                else {
                    y = (int)ScaleValue(Math.Abs(pulses[i].ActualAmplitude), 0, peak, 0, phasesCount - 1); // Asbsolute amplitude
                }

                matrix[x, y]++;
            }

            double[] si50100= PDProcessor50100.Spectrum(matrix, 256, 4, false); // Matrix spectrum on phase by compensated F1

            // Square root of the mean square; amplitudes of 3 and 4 V give sqrt(12.5), about 3.54
            // V.
            result.Rms = pulses.Count > 0 ? Math.Sqrt(rms / pulses.Count) : (pulses.IsHF) ? 0 : -75.0;


            result.Peak = peak; 

            f1 = f1 / (pulses.Count);

            // The components are scaled by the mean amplitude relative to twice spectrum bin 0: a
            // mean of 2 V with bin 0 at 10 gives 0.1, so bin 4 at 3 yields P50 of 0.3.
            double f1Eff = f1 / (si50100[0] * 2);

            result.P50 = si50100[4] * f1Eff;
            result.P100 = si50100[8] * f1Eff;

            // Non-HF results go back to dBm so that they match the input units before GetMax
            // compares them.
            if (!pulses.IsHF) {
                result.Rms = result.Rms.FromVoltsToDbms();
                result.Peak = result.Peak.FromVoltsToDbms();
                result.P50 = result.P50.FromVoltsToDbms();
                result.P100 = result.P100.FromVoltsToDbms();
            }

            result.GetMax();

            return result;
        }

        /// <summary>
        /// Clamps the input to [min, max] before mapping, then applies the same linear map and NaN
        /// or infinity fallback as PDMatrixSlicer.Scale.
        /// </summary>
        private static double ScaleValue(double value, double min, double max, double minScale, double maxScale)
        {
            if (value < min) { 
                return minScale; 
            }
            if (value > max) {
                return maxScale;
            }
            var newVal = minScale + (value - min) / (max - min) * (maxScale - minScale);

            if (double.IsNaN(newVal) || double.IsInfinity(newVal)) return minScale;
            if (newVal < minScale) return minScale;
            if (newVal > maxScale) return maxScale;

            return newVal;
        }
    }
}
