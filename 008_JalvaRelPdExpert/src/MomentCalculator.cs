/*
 * Computes standardized central moments of a sample: each Moment overload takes the mean, sums
 * powers of the deviations from it, and divides by the population variance raised to half the
 * order. Moments runs orders 1 to 4 in parallel.
 */
using System;
using System.Threading.Tasks;

namespace JalvaRel.PdExpert
{

    public static class MomentCalculator
    {
        public static double Moment(double[] samples, int moment)
        {
            double delta2 = 0;
            double deltaN = 0;
            
            int count = samples.Length;
            double summ = 0;
            for (int i = 0; i < count; i++)
                summ += samples[i];
            // An empty array skips this division and keeps the mean at 0; delta2 then stays 0 and
            // the guard below returns 0.
            if (count > 0)
                summ /= count;

            double delta;

            for (int i = 0; i < count; i++)
            {
                delta = samples[i] - summ;
                deltaN += Math.Pow(delta, moment);
                delta2 += delta * delta;
            }
            // Constant samples have no spread; returning 0 avoids dividing by zero.
            if (delta2 == 0)
                return 0;

            // Example: {1, 3} gives mean 2 and deltas -1 and 1; for order 4, deltaN = 2 and delta2
            // = 2, so 2/2 / (2/2)^2 = 1.
            return deltaN / count / Math.Pow(delta2 / count, moment / 2d);
        }

        public static double Moment(float[] samples, int moment)
        {
            double delta2 = 0;
            double deltaN = 0;

            int count = samples.Length;
            double summ = 0;
            for (int i = 0; i < count; i++)
                summ += samples[i];
            if (count > 0)
                summ /= count;

            double delta;

            for (int i = 0; i < count; i++)
            {
                delta = samples[i] - summ;
                deltaN += Math.Pow(delta, moment);
                delta2 += delta * delta;
            }
            if (delta2 == 0)
                return 0;

            return deltaN / count / Math.Pow(delta2 / count, moment / 2d);
        }


        public static double[] Moments(double[] samples)
        {
            double[] result = new double[4];
            // Each iteration writes only its own slot, so result[0..3] hold orders 1 to 4 without
            // locking.
            Parallel.For(0, 4, i =>
            {
                result[i] = Moment(samples, i + 1);            
            });
            return result;
        }
    }
}
