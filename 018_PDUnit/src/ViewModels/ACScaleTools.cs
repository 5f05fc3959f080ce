/*
 * Builds four-entry scale limits by multiplying one base value by the fixed Ratios (4, 8, 1, 1).
 * The base value comes either from a gain lookup table or from the smallest step value whose scale
 * fits the given readings. GetScaleByGain and GetScaleFor work independently, and both return
 * arrays in the same order as Ratios.
 */
using JalvaRel.SharedControls;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PDUnit.ViewModels
{
    public class ACScaleTools
    {
        public double[] Ratios { get; } = new double[] { 4, 8, 1, 1 };
        public Dictionary<int, double> RangesByGain { get; } = new Dictionary<int, double>
        {
            { -8, 20},
            { 0, 14 },
            { 10, 5 },
            { 20, 1.5 },
            { 30, 0.5 },
            { 40, 0.1 },
            { 50, 0.05 },
            { 60, 0.05 },
            { 70, 0.05 },
            { 80, 0.05 },
        };

        double[] Steps { get; } = new double[] { 0.5, 1, 2.5, 5, 10, 25, 50, 100, 200, 300, 400, 500, 600, 700, 800, 1000 };

        public double[] GetScaleByGain(int gain)
        {
            // An exact hit gives the same answer the nearest-key fallback would give for that key.
            // For example, gain 0 gives 14 × 2.2 = 30.8, so the result is 123.2, 246.4, 30.8,
            // 30.8.
            if (RangesByGain.TryGetValue(gain, out double result))
            {
                result *= 2.2;
                return new double[] {
                    result * Ratios[0],
                    result * Ratios[1],
                    result * Ratios[2],
                    result * Ratios[3] };
            }
            // A gain that is not in the table takes the entry whose key is closest. For example,
            // gain 12 is nearest 10, so 5 × 2.2 = 11 and the result is 44, 88, 11, 11.
            result = RangesByGain.OrderBy(i => Math.Abs(i.Key - gain)).Select(i => i.Value).FirstOrDefault();
            result *= 2.2;
            return new double[] {
                    result * Ratios[0],
                    result * Ratios[1],
                    result * Ratios[2],
                    result * Ratios[3] };
        }
        private bool ScaleIsOk(double[] values, double[] scales)
        {
            // The loop runs over values, so values must not be longer than scales. A NaN value
            // never fails the comparison.
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] > scales[i])
                {
                    return false;
                }
            }
            return true;
        }
        public double[] GetScaleFor(double[] values)
        {
            var result = new double[4];
            // Steps are tried in ascending order and the same array is refilled each time, so the
            // first fit wins. For example, values 3, 6, 1, 1 fail at step 0.5 (2, 4, .5, .5) and
            // pass at step 1, giving 4, 8, 1, 1. If no step fits, the scale for the last step,
            // 1000, is returned.
            for (int i = 0; i < Steps.Length; i++)
            {
                result[0] = Steps[i] * Ratios[0];
                result[1] = Steps[i] * Ratios[1];
                result[2] = Steps[i] * Ratios[2];
                result[3] = Steps[i] * Ratios[3];
                if (ScaleIsOk(values, result))
                {
                    return result;
                }
            }
            return result;
        }
    }
}
