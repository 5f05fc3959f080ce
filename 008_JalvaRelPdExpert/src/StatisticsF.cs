/*
 * Provides single-precision descriptive statistics and two-sample tests over float arrays, with
 * List<float> overloads that copy to an array and delegate. Most results build on Mean and
 * Variance. Variance and StandardDeviation use the n-1 divisor, while Moment divides by n, and
 * Kurtosis, Skewness, Correlation and the t statistics combine these. Correlation and Covariance
 * take n from x, so y needs at least as many elements. A single-element array makes Variance
 * compute 0/0 and return NaN, which flows into every method built on it.
 */
using System;
using System.Collections.Generic;

namespace JalvaRel.PdExpert
{
    public static class StatisticsF
    {
        public static float Correlation(float[] x, float[] y)
        {
            double sx = StandardDeviation(x);
            double sy = StandardDeviation(y);
            double summ = 0;
            int n = x.Length;
            for (int i = 0; i < n; i++)
                summ += x[i] * y[i];
            // Sample correlation from the shortcut sum(xy) - n*mean(x)*mean(y), divided by
            // (n-1)*sx*sy; constant input gives a zero deviation and a NaN or infinite result.
            return (float)((summ - n * Mean(x) * Mean(y)) / ((n - 1) * sx * sy));
        }

        public static float Correlation(List<float> xl, List<float> yl)
        {
            return Correlation(xl.ToArray(), yl.ToArray());
        }

        public static float Covariance(float[] x, float[] y)
        {
            double xsumm = 0;
            double ysumm = 0;
            double summ = 0;
            int n = x.Length;
            for (int i = 0; i < n; i++)
            {
                xsumm += x[i];
                ysumm += y[i];
                summ += x[i] * y[i];
            }
            // Sample covariance by the shortcut sum(xy) - sum(x)*sum(y)/n over n-1; for example, x
            // = {1,2} and y = {2,4} give (10 - 3*6/2)/1 = 1.
            return (float)((summ - (xsumm * ysumm / n)) / (n - 1));
        }

        public static float Covariance(List<float> xl, List<float> yl)
        {
            return Covariance(xl.ToArray(), yl.ToArray());
        }

        public static float FStatistic(float[] x, float[] y)
        {
            // Ratio of the two sample variances, x over y.
            return (float)(Variance(x) / Variance(y));
        }

        public static float Kurtosis(float[] x)
        {
            float moment2 = Moment(x, 2);
            // Excess kurtosis from population moments, m4/m2^2 - 3, so a normally distributed
            // sample gives about 0.
            return (float)(Moment(x, 4) / (moment2 * moment2) - 3f);
        }

        public static float Kurtosis(List<float> list)
        {
            return Kurtosis(list.ToArray());
        }

        /// <summary>
        /// Sample-adjusted excess kurtosis (n-1)((n+1)g2 + 6)/((n-2)(n-3)), where g2 is Kurtosis;
        /// for n = 4 this is 3(5g2 + 6)/2.
        /// </summary>
        public static float KurtosisPop(float[] x)
        {
            int n = x.Length;
            // Fewer than four samples return 0.
            if (n > 3)
                return (float)((n - 1) * ((n + 1) * Kurtosis(x) + 6) / ((n - 2) * (n - 3)));
            return 0f;
        }

        public static float KurtosisPop(List<float> list)
        {
            return KurtosisPop(list.ToArray());
        }

        public static float Mean(float[] x)
        {
            float summ = 0;
            int n = x.Length;
            for (int i = 0; i < n; i++)
                summ += x[i];
            // An empty array gives 0/0, which is NaN for float division.
            return (float)(summ / n);
        }

        public static float Mean(List<float> list)
        {
            return Mean(list.ToArray());
        }

        public static float Max(float[] x)
        {
            // An empty array returns float.MinValue, the starting value.
            float max = float.MinValue;
            for (int i = 0; i < x.Length; i++)
                if (x[i] > max)
                    max = x[i];
            return max;
        }

        public static float Max(List<float> list)
        {
            return Max(list.ToArray());
        }

        public static float Min(float[] x)
        {
            // An empty array returns float.MaxValue, the starting value.
            float min = float.MaxValue;
            for (int i = 0; i < x.Length; i++)
                if (x[i] < min)
                    min = x[i];
            return min;
        }

        public static float Min(List<float> list)
        {
            return Min(list.ToArray());
        }

        /// <summary>
        /// Picks the middle element or elements by position without sorting, so x must already be
        /// sorted. For n = 5 it returns x[2], for n = 4 it averages x[1] and x[2], and an empty
        /// array throws on x[-1].
        /// </summary>
        public static float Median(float[] x)
        {
            int n = x.Length;
            int j = n / 2 - 1;
            if (n % 2 == 1)
                return x[(n + 1) / 2 - 1];
            else
                return (float)(0.5f * (x[j] + x[j + 1]));
        }

        public static float Median(List<float> list)
        {
            return Median(list.ToArray());
        }

        /// <summary>
        /// Population central moment: the mean of (x - mean)^m, with the sum divided by n.
        /// </summary>
        public static float Moment(float[] x, int m)
        {
            float MEAN = Mean(x);
            double summ = 0;
            int n = x.Length;
            for (int i = 0; i < n; i++)
                summ += (Math.Pow(x[i] - MEAN, m));
            return (float)(summ / n);
        }

        public static float Moment(List<float> list, int m)
        {
            return Moment(list.ToArray(), m);
        }

        public static float Skewness(float[] x)
        {
            float moment = Moment(x, 3);
            float sd = StandardDeviation(x);
            int n = x.Length;
            int j = n - 1;
            // Adjusted skewness: sqrt(n(n-1))/(n-1) times the third population moment, divided by
            // the cube of the sample standard deviation.
            return (float)(Math.Sqrt((double)(n * j)) / j * moment / (Math.Pow((double)sd, 3)));
        }

        public static float Skewness(List<float> list)
        {
            return Skewness(list.ToArray());
        }

        public static float Variance(float[] x)
        {
            double summ = 0;
            double xi;
            double MEAN = Mean(x);
            int n = x.Length;
            for (int i = 0; i < n; i++)
            {
                xi = x[i] - MEAN;
                summ += xi * xi;
            }
            // Sample variance with the n-1 divisor; a single element gives 0/0 = NaN.
            return (float)(summ / (n - 1));
        }

        public static float Variance(List<float> list)
        {
            return Variance(list.ToArray());
        }

        public static float StandardDeviation(float[] x)
        {
            return (float)Math.Sqrt(Variance(x));
        }

        public static float StandardDeviation(List<float> list)
        {
            return (float)Math.Sqrt(Variance(list.ToArray()));
        }

        public static float StudenttStatisticIndependent(float[] x, float[] y)
        {
            float x_mean = Mean(x);
            float y_mean = Mean(y);
            float var_x = Variance(x);
            float var_y = Variance(y);
            int n = x.Length;
            int m = y.Length;
            // Unpooled standard error sqrt(var_x/n + var_y/m), so the statistic matches Welch's t.
            double t = (Math.Sqrt(var_x / n + var_y / m));
            return (float)((x_mean - y_mean) / t);
        }


        public static float StudenttStatisticIndependent(List<float> xl, List<float> yl)
        {
            return StudenttStatisticIndependent(xl.ToArray(), yl.ToArray());
        }


        public static float WelchtStatistic(float[] x, float[] y, out float df)
        {
            float x_mean = Mean(x);
            float y_mean = Mean(y);
            float var_x = Variance(x);
            float var_y = Variance(y);
            int n = x.Length;
            int m = y.Length;
            float x_div_n = var_x / n;
            float y_div_n = var_y / m;
            double t = (Math.Sqrt(x_div_n + y_div_n));
            // Welch–Satterthwaite degrees of freedom (a+b)^2 / (a^2/(n-1) + b^2/(m-1)), where a =
            // var_x/n and b = var_y/m.
            df = (float)Math.Pow(x_div_n + y_div_n, 2) / ((x_div_n * x_div_n / (n - 1)) + (y_div_n * y_div_n / (m - 1)));
            return (float)((x_mean - y_mean) / t);
        }

        public static float WelchtStatistic(List<float> xl, List<float> yl, out float df)
        {
            return WelchtStatistic(xl.ToArray(), yl.ToArray(), out df);
        }
    }
}
