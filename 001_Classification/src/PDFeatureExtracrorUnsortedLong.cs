/*
 * Builds phase distributions that keep their bin order and are reshaped into a fixed 16-cell
 * profile. It reuses the long spectrum and the ratio features, turns off sorting, range
 * normalization and NaN filling, and selects three phase distributions instead of four.
 * PostProcesResult then bins each distribution into 64 cells, rotates it circularly so its busiest
 * stretch sits in the middle, rotates again so its weighted centre lands on index 0, sums down to
 * 16 cells and scales them to 0..1.
 */
using System;
using JalvaRel.PdExpert;

namespace Classification
{
    internal class PDFeatureExtracrorUnsortedLong : PDFeatureExtracrorLongSpectrum
    {
        protected override bool Sort => false;
        protected override bool NormalizeDistribution => false;

        /// <summary>
        /// Left empty so NaN bins stay as they are; Collapse skips them later.
        /// </summary>
        protected override void FixDistribution(double[] source)
        {
            
        }
        internal override DistributionParameters[] GetDistributions()
        {
            return new DistributionParameters[]
            {
                 new DistributionParameters(){ Type = DistributionType.PhaseCount, Selector = GetPhaseCountGraph   },
                 new DistributionParameters(){ Type = DistributionType.PhaseEnergy, Selector = GetPhasePowerGraph  },
                 new DistributionParameters(){ Type = DistributionType.PhaseAmp, Selector = GetPhaseAmpGraph  }
            };
        }

        protected override void PostProcesResult(FeatureExtractorResult result)
        {
            // Curve true makes GetVector resample each 16-cell profile to CurveCount points.
            result.Curve = true;
            for (int i = 0; i < result.Distributions.Length; i++)
            {
                var sub = result.Distributions[i];
                // Collapse sums groups of length/64 bins, e.g. 256 bins give groups of four, so
                // cell d holds bins 4d to 4d+3; trailing bins beyond 64 full groups are dropped by
                // the d < to check.
                var curved = this.Collapse(sub.Distrubution, 64);
                var shift = GetFirstShift(curved);
                var shifted = Shift(curved, shift);
                var center = FindCenter(shifted);
                shifted = Shift(shifted, center);
                var final = Collapse(shifted, 16);
                this.Normalize(final);
                sub.Distrubution = final;
            }
        }

        private int GetFirstShift(double[] values)
        {
            // Tries every rotation and keeps the first one with the largest window sum, so ties go
            // to the smaller shift.
            double curSum, maxSum = double.MinValue;
            int shift = 0;
            for (int i = 0; i < values.Length; i++)
            {
                curSum = this.SumInRange(values, i);
                if (curSum > maxSum)
                {
                    maxSum = curSum;
                    shift = i;
                }
            }
            return shift;
        }

        private double SumInRange(double[] values, int shift)
        {
            // The window skips length/8 cells at each end: for 64 cells it sums rotated positions
            // 8 to 55, 48 values.
            int innerShift = values.Length / 8;
            int end = values.Length - innerShift;
            double sum = 0;
            for (int i = innerShift; i < end; i++)
            {
                sum += values[(i + shift) % values.Length];
            }
            return sum;
        }
        double[] Wrap(double[] data)
        {
            double[] result = new double[data.Length / 2];
            int c = 0;
            for (int i = 0; i < data.Length; i++)
            {
                c = i % result.Length;
                result[c] = data[i];
            }
            return result;
        }
        double[] Shift(double[] data, int shift)
        {
            double[] result = new double[data.Length];
            int c = 0;
            for (int i = 0; i < data.Length; i++)
            {
                // Moves data[shift] to index 0 with wraparound; the negative remainder for i <
                // shift is lifted by adding the length, e.g. length 64 and shift 10 put data[3] at
                // 57.
                c = ((i - shift) % data.Length);
                if (c < 0)
                    c += data.Length;
                result[c] = data[i];
            }
            return result;
        }

        int FindMin(double[] data)
        {
            double min = double.MaxValue;
            int index = 0;
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] < min)
                {
                    min = data[i];
                    index = i;
                }
            }
            return index;
        }

        int FindMax(double[] data)
        {
            double max = double.MinValue;
            int index = 0;
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] > max)
                {
                    max = data[i];
                    index = i;
                }
            }
            return index;
        }

        int FindCenter(double[] data)
        {
            double p = 0;
            double q = 0;
            for (int i = 0; i < data.Length; i++)
            {
                // Index weighted by squared values: values 0, 1, 3 give (1 + 18) / (1 + 9) = 1.9,
                // rounded to 2. Math.Round rounds halves to even, and an all-zero array returns 0,
                // leaving the rotation unchanged.
                p += i * (data[i] * data[i]);
                q += data[i] * data[i];
            }
            if (q == 0)
                return 0;
            return (int)Math.Round(p / q);
        }
        double[] Collapse(double[] data, int to)
        {
            var len = data.Length / to;
            double[] result = new double[to];
            int d = 0;
            for (int i = 0; i < data.Length; i++)
            {
                d = i / len;
                // A NaN bin adds nothing, so a cell made only of NaN bins stays 0.
                if (d < result.Length && !double.IsNaN(data[i]))
                    result[d] += data[i];
            }
            return result;
        }
    }
}
