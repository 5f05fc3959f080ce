/*
 * Decides whether a signal looks like a floating discharge from its scaled spectral components and
 * its envelope fill factor. IsFloating folds the matrix to unipolar form and passes it to
 * DetermineFloatingUnipolar. That method needs Percent100 above 0.5, a mean scaled component level
 * of 0.08 to 0.33, arr[3] over arr[1] below 0.45 and a fill factor below 0.65. An exception in
 * either method yields false rather than propagating.
 */
using JalvaRel.Data;
using System;
using System.Linq;

namespace JalvaRel.PdExpert
{
    /// <summary>
    /// Набор инструментов, позволяющих выделять плавающие разряды
    /// </summary>
    public static class Floating
    {
        /// <summary>
        /// Результат проверки на плавающий разряд
        /// </summary>
        public class Result
        {
            /// <summary>
            /// Инициализация из значения
            /// </summary>
            /// <param name="value"></param>
            /// <returns></returns>
            public static Result FromValue(bool value) => new Result() { Floating = value };

            /// <summary>
            /// Плавающий разряд
            /// </summary>
            public bool Floating { get; internal set; }
            /// <summary>
            /// Плавающий ли разряд
            /// </summary>
            /// <returns></returns>
            public bool IsFloating(double angleThreshold = .0001)
            {
				return Floating;
            }
        }

        /// <summary>
        /// Определение плавающего разряда на наборе данных
        /// </summary>
        /// <param name="matrix"></param>
        /// <returns>Результат проверки</returns>
        public static Result DetermineFloatingUnipolar(TransferMatrix matrix)
        {
            try
            {
                var computed = PDProcessor50100.ProcessMatrix(matrix.Matrix, 50, 0.3);
                var min = computed.Source.Min();
                var max = computed.Source.Max();
                // Component 0 is left out, so arr[i] holds Components[i + 1] scaled against the
                // source's minimum and maximum. The arr[3] read below needs at least five
                // components; fewer cause an exception, the catch returns false.
                var arr = new double[computed.Components.Length - 1];
                for (int i = 0; i < arr.Length; i++)
                {
                    arr[i] = PDProcessor50100.Scale(computed.Components[i + 1].Magnitude, min, max, 0, 1);
                }

                if (computed.Percent100 > 0.5)
                {
                    // Rounded to two decimals before the range test, so 0.0751 becomes 0.08 and
                    // passes, while 0.0749 becomes 0.07 and fails.
                    var pmedian100Fi = Math.Round(arr.Average(), 2);
                    // Components[4] over Components[2] after scaling. If arr[1] is 0, the result
                    // is infinity or NaN, and either fails the 0.450 test. Fillfactor is evaluated
                    // only when the earlier conditions hold.
                    var nFi = arr[3] / arr[1];
                    return Result.FromValue(pmedian100Fi >= 0.080 && pmedian100Fi <= 0.330 &&
                                            nFi < 0.450 && Fillfactor(matrix) < .65);
                }

                return Result.FromValue(false);
            }
            catch
            {
                return Result.FromValue(false);
            }
        }
        /// <summary>
        /// Шкалировать сигнал
        /// </summary>
        /// <param name="value"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="minScale"></param>
        /// <param name="maxScale"></param>
        /// <returns></returns>
        private static float Scale(float value, float min, float max, float minScale, float maxScale)
        {
            var result = minScale + (value - min) / (max - min) * (maxScale - minScale);
            if (float.IsNaN(result) || float.IsInfinity(result))
            {
                return minScale;
            }

            if (result < minScale)
            {
                return minScale;
            }

            return result > maxScale ? maxScale : result;
        }
        /// <summary>
        /// Определить заполняемость сигнала (Fillfactor)
        /// </summary>
        /// <param name="matrix"></param>
        /// <returns></returns>
        private static double Fillfactor(TransferMatrix matrix)
        {
            // Returns the fraction of sorted samples that lie before the first sample above 20% of
            // the peak. Example: sorted [0,0,0,1,1,1,5,8,9,10] has peak 10 and threshold 2, the
            // first sample above it is at index 6, so the result is 0.6. If no sample exceeds the
            // threshold, index stays 0 and the result is 0. Empty data gives NaN, which fails the
            // .65 test. Because max starts at 0, all-negative data gets a threshold of 0.
            var env = EnvelTools.GetEnvel(matrix, matrix.Source, 0);

			float max = 0;
			for (var i = 0; i < env.Data.Length; i++)
			{
				max = Math.Max(env.Data[i], max);
			}

			// Sorts env.Data in place.
			Array.Sort(env.Data);
			var thres = max * 0.2;
			double index = 0.0;
			for (var i = 0; i < env.Data.Length; i++)
			{
				if (env.Data[i] > thres)
				{
					index = i;
					break;
				}
			}

			return index / env.Data.Length;
        }
        /// <summary>
        /// Является ли сигнал плавающим
        /// </summary>
        /// <param name="matrix">Сигнал для проверки</param>
        public static bool IsFloating(TransferMatrix matrix, double angleThreshold = .0001)
        {
            try
            {
                if (matrix == null)
                {
                    return false;
                }

                // Besides the null check above, any exception from folding or analysis also
                // returns false.
                var code = DetermineFloatingUnipolar(matrix.FoldToUnipolar(true, false));
                return code != null && code.IsFloating(angleThreshold);
            }
            catch
            {
                return false;
            }
        }
    }
}
