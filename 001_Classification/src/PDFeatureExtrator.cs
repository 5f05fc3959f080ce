/*
 * Turns a TransferMatrix into feature sets for the classifiers. GetFeatures runs AddOtherFeatures
 * on the raw matrix, converts it with ToUnipolar and ToLinear, computes the spectrum, fills each
 * distribution from its Selector and repairs NaN bins, then normalizes and sorts them as
 * NormalizeDistribution and Sort say, and finally calls PostProcesResult. The subclasses here swap
 * only the spectrum step, the extra scalar features or the sorting.
 * FeatureExtractorResult.GetVector flattens a result in a fixed order: Density, AvgToRms and
 * AvgToMax when set, the spectrum vector, then each distribution as raw bins or a resampled curve.
 */
using JalvaRel.Data;
using JalvaRel.PdExpert;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Classification
{
    internal class PDFeatureExtracrorUnsorted : PDFeatureExtracror
    {
        /// <summary>
        /// Distribution bins stay in phase order instead of being sorted by value.
        /// </summary>
        protected override bool Sort => false;
    }

    internal class PDFeatureExtracrorSRatio : PDFeatureExtracror
    {
        protected override void GetSpectrum(FeatureExtractorResult result, TransferMatrix unipolar)
        {
            // The spectrum part becomes the five ratio features of GetSpectrumVector(true), which
            // are not rescaled.
            result.Spectrum = PDProcessor50100.ProcessMatrix(unipolar.Matrix, 50, 0.3);
            result.GetSpectrumVector(true);
        }
    }

    internal class PDFeatureExtracrorSRatioExtra : PDFeatureExtracrorSRatio
    {
        protected override void AddOtherFeatures(FeatureExtractorResult result, TransferMatrix prpd)
        {
            double sum = 0;
            double sum2 = 0;
            int h = prpd.Matrix.GetLength(0);
            int w = prpd.Matrix.GetLength(1);
            double pixels = 0;
            int pixels2 = 0;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    // Only positive cells count; each weights its column index x by its value.
                    if (prpd.Matrix[y, x] > 0)
                    {
                        long xValue = x;
                        sum += xValue * prpd.Matrix[y, x];
                        sum2 += xValue * xValue * prpd.Matrix[y, x];
                        pixels += prpd.Matrix[y, x];
                        pixels2++;
                    }
                }
            }
            if (pixels > 0)
            {
                // AvgToMax is the weighted mean column over the weighted root-mean-square column,
                // at most 1 for these non-negative columns; equal weights at columns 2 and 4 give
                // 3 / sqrt(10), about 0.95. If every positive cell is in column 0 this is 0/0,
                // NaN.
                sum2 = Math.Sqrt(sum2 / pixels);
                sum = sum / pixels;
                result.AvgToMax = sum / sum2;
            }
            else
            {
                result.AvgToMax = 0;
            }
            // Density divides the number of positive cells by their summed value, e.g. two cells
            // holding 1 and 3 give 2 / 4 = 0.5.
            if (pixels2 > 0)
                result.Density = ((double)pixels2) / pixels;
            else
                result.Density = 0;
        }
    }
    internal class PDFeatureExtracrorLongSpectrum : PDFeatureExtracrorSRatioExtra
    {
        protected override void GetSpectrum(FeatureExtractorResult result, TransferMatrix unipolar)
        {
            // Takes the 48 spectrum values from Source[2] on and scales them to 0..1; Source needs
            // at least 50 values or Array.Copy throws.
            result.Spectrum = PDProcessor50100.ProcessMatrix(unipolar.Matrix, 50, 0.3);
            double[] calc = new double[48];
            Array.Copy(result.Spectrum.Source, 2, calc, 0, calc.Length);
            Normalize(calc);
            result.SpectrumVector = calc;
        }
    }

    /// <summary>
    ///  Объмекты извлечения свойств из ФР ЧР
    /// </summary>
    internal class PDFeatureExtracror : IFeatureExtracror
    {
        /// <summary>
        /// Returns the matrix unchanged here; an override can rescale the non-negative matrix
        /// before the spectrum and distributions are taken from it.
        /// </summary>
        protected virtual TransferMatrix ToLinear(TransferMatrix prpd)
        {
            return prpd;
        }

        public IFeatureExtracrorResult GetFeatures(TransferMatrix prpd)
        {
            // A fresh GetDistributions call per result, so each result owns its own parameter
            // objects.
            FeatureExtractorResult result = new FeatureExtractorResult() { Distributions = GetDistributions() };
            // Extra features see the original matrix, before ToUnipolar.
            AddOtherFeatures(result, prpd);
            TransferMatrix nonNegative = TransferMatrix.ToUnipolar(prpd);
            TransferMatrix linear = ToLinear(nonNegative);
            GetSpectrum(result, linear);
            for (int i = 0; i < result.Distributions.Length; i++)
            {
                // Each selector gets the matrix's first dimension as its bin count, so
                // distribution length follows GetLength(0) rather than the selectors' default of
                // 32.
                result.Distributions[i].Select(linear, prpd.Matrix.GetLength(0));
                FixDistribution(result.Distributions[i].Distrubution);
            }
            for (int i = 0; i < result.Distributions.Length; i++)
            {
                // Sorting after normalization leaves each distribution as its values in ascending
                // order, dropping which phase bin each came from.
                if (NormalizeDistribution)
                    Normalize(result.Distributions[i].Distrubution);
                if (Sort)
                    Array.Sort(result.Distributions[i].Distrubution);
            }
            PostProcesResult(result);
            return result;
        }

        /// <summary>
        /// Приводит данные к диапазону 0-1.
        /// </summary>
        protected virtual bool NormalizeDistribution => true;
        /// <summary>
        /// Выполняет пост обработку результата.
        /// </summary>
        /// <param name="result"></param>
        protected virtual void PostProcesResult(FeatureExtractorResult result)
        {
        }

        /// <summary>
        /// Количество точек для отображения кривой.
        /// </summary>
        protected virtual int CurveCount { get; set; } = 10;

        /// <summary>
        /// Расчитывает недостоющую часть распределения
        /// </summary>
        private static double GetY(double x, double x1, double y1, double x2, double y2)
        {
            // Straight-line interpolation: x = 5 between (4, 2) and (8, 10) gives 2 + (1/4)·8 = 4.
            var y = (((x - x1) / (x2 - x1)) * (y2 - y1)) + y1;
            return y;
        }

        /// <summary>
        /// Searches left, then right, from index for the nearest non-NaN value; after more than
        /// maxSteps NaN cells it stops and uses 0 at the cell reached. Hitting the left edge leaves
        /// p1 at (0, 0), running off the right end gives (Length-1, 0).
        /// </summary>
        private static void GetSurround(double[] source, int index, int maxSteps, out DPt p1, out DPt p2)
        {
            p1 = new DPt(); p2 = new DPt();
            int steps = 0;
            for (int i = index; i >= 0; i--)
            {
                if (!(double.IsNaN(source[i])))
                {
                    p1 = new DPt(i, source[i]);
                    break;
                }
                steps++;
                if (steps > maxSteps)
                {
                    p1 = new DPt(i, 0);
                    break;
                }
            }
            steps = 0;
            for (int i = index; i < source.Length; i++)
            {
                if (!(double.IsNaN(source[i])))
                {
                    p2 = new DPt(i, source[i]);
                    return;
                }
                steps++;
                if (steps > maxSteps)
                {
                    p2 = new DPt(i, 0);
                    return;
                }
            }
            p2 = new DPt(source.Length - 1, 0);
        }

        /// <summary>
        /// Устраняет отсутствующие ячейки в массиве расчитанноым вручную значением
        /// </summary>
        protected virtual void FixDistribution(double[] source)
        {
            // The search reach is length/64 cells, e.g. 2 for 128 bins; for fewer than 64 bins it
            // is 0, both bounds fall on the NaN cell itself and the interpolation is 0/0. Filling
            // goes left to right, so a cell filled earlier counts as known for the next one.
            int max = source.Length / 64;
            for (int i = 0; i < source.Length; i++)
            {
                if (double.IsNaN(source[i]))
                {
                    DPt p1, p2;
                    GetSurround(source, i, max, out p1, out p2);
                    source[i] = GetY(i, p1.X, p1.Y, p2.X, p2.Y);
                }
            }
        }
        /// <summary>
        /// Выполняет пользовательскую процедуру расчета свойств.
        /// </summary>
        protected virtual void AddOtherFeatures(FeatureExtractorResult result, TransferMatrix prpd)
        {
        }

        /// <summary>
        /// Выполняет расчет спектра методом быстрого преобразования Фурье.
        /// </summary>
        protected virtual void GetSpectrum(FeatureExtractorResult result, TransferMatrix unipolar)
        {
            // Default spectrum features: the magnitudes of Spectrum.Components, scaled to 0..1.
            result.Spectrum = PDProcessor50100.ProcessMatrix(unipolar.Matrix, 50, 0.3);
            result.GetSpectrumVector(false);
            Normalize(result.SpectrumVector);

        }

        /// <summary>
        /// Содержит параметры распределений, из которых будут рассчитаны свойства. 
        /// Можно переопределить, указав свои параметры, в том числе кастомных 
        /// (из класса унаследованного от DistributionParameters) типов.
        /// </summary>
        internal virtual DistributionParameters[] GetDistributions()
        {
            // This order fixes the order of the distributions in GetVector.
            return new DistributionParameters[]
            {
                 new DistributionParameters(){ Type = DistributionType.PhaseCount, Selector = GetPhaseCountGraph   },
                 new DistributionParameters(){ Type = DistributionType.PhaseEnergy, Selector = GetPhasePowerGraph  },
                 new DistributionParameters(){ Type = DistributionType.PhaseAmp, Selector = GetPhaseAmpGraph  },
                 new DistributionParameters(){ Type = DistributionType.AmpCount, Selector = GetAmpCountGraph  }
            };
        }

        private static double[] GetNaNArray(int length)
        {
            // NaN marks bins no positive cell fell into, so FixDistribution can tell empty bins
            // from real zeros.
            double[] phase = new double[length];
            for (int i = 0; i < length; i++)
                phase[i] = double.NaN;
            return phase;
        }

        internal static double[] GetAmpCountGraph(TransferMatrix source, int length = 32)
        {
            // The selectors treat the first matrix dimension as phase x and the second as
            // amplitude row y.
            var w = source.Matrix.GetLength(0);
            var h = source.Matrix.GetLength(1);
            double[] phase = GetNaNArray(length);
            for (int x = 0; x < w; x++)
            {
                for (int y = 0; y < h; y++)
                {
                    if (source.Matrix[x, y] > 0)
                    {
                        // Bins by amplitude row: y is rescaled from 0..h-1 to 0..length-1 through
                        // PDMatrix.Scale, rounded, and the cell value is added to that bin.
                        int p = (int)Math.Round(PDMatrix.Scale(y, 0, h - 1, 0, length - 1));
                        if (double.IsNaN(phase[p]))
                            phase[p] = 0;
                        phase[p] += source.Matrix[x, y];
                    }
                }
            }
            return phase;
        }

        internal static double[] GetPhaseCountGraph(TransferMatrix source, int length = 32)
        {
            var w = source.Matrix.GetLength(0);
            var h = source.Matrix.GetLength(1);
            double[] phase = GetNaNArray(length);
            for (int x = 0; x < w; x++)
            {
                for (int y = 0; y < h; y++)
                {
                    if (source.Matrix[x, y] > 0)
                    {
                        var a = PDMatrix.Scale(y, 0, h - 1, source.Min, source.Max);
                        // Column x is rescaled to 0..360 and then to a bin in 0..length-1; the bin
                        // sums the cell values.
                        var p = (int)Math.Round(PDMatrix.Scale(PDMatrix.Scale(x, 0, w - 1, 0, 360), 0, 360, 0, length - 1));
                        if (double.IsNaN(phase[p]))
                            phase[p] = 0;
                        phase[p] += source.Matrix[x, y];
                    }
                }
            }
            return phase;
        }
        internal static double[] GetPhasePowerGraph(TransferMatrix source, int length = 32)
        {
            var w = source.Matrix.GetLength(0);
            var h = source.Matrix.GetLength(1);
            double[] phase = GetNaNArray(length);
            for (int x = 0; x < w; x++)
            {
                for (int y = 0; y < h; y++)
                {
                    if (source.Matrix[x, y] > 0)
                    {
                        var a = PDMatrix.Scale(y, 0, h - 1, source.Min, source.Max);
                        var p = (int)Math.Round(PDMatrix.Scale(PDMatrix.Scale(x, 0, w - 1, 0, 360), 0, 360, 0, length - 1));
                        if (double.IsNaN(phase[p]))
                            phase[p] = 0;
                        // Adds Energy of the row's amplitude, rescaled into
                        // source.Min..source.Max, times the cell value.
                        phase[p] += Energy(a, source.IsHf, source.Matrix[x, y]);
                    }
                }
            }
            return phase;
        }
        internal static double[] GetPhaseAmpGraph(TransferMatrix source, int length = 32)
        {
            var w = source.Matrix.GetLength(0);
            var h = source.Matrix.GetLength(1);
            double[] phase = GetNaNArray(length);
            for (int x = 0; x < w; x++)
            {
                for (int y = 0; y < h; y++)
                {
                    if (source.Matrix[x, y] > 0)
                    {
                        var a = PDMatrix.Scale(y, 0, h - 1, source.Min, source.Max);
                        var p = (int)Math.Round(PDMatrix.Scale(PDMatrix.Scale(x, 0, w - 1, 0, 360), 0, 360, 0, length - 1));
                        if (double.IsNaN(phase[p]))
                            phase[p] = 0;
                        // Stores the highest row index y with a positive cell per phase bin, not a
                        // cell value; a NaN bin starts from 0.
                        if (y > phase[p])
                            phase[p] = y;
                    }
                }
            }
            return phase;
        }

        /// <summary>
        /// Рассчитаывает индекс энергии для заданной амплитуы и количества.
        /// </summary>
        internal static double Energy(double amp, bool isHf, double count)
        {
            // HF data uses the amplitude as it is; other data first goes through FromDbmsVolts.
            if (isHf)
                return amp * count;
            else
                return amp.FromDbmsVolts() * count;
        }

        /// <summary>
        /// Приводит данные к диапазону 0-1.
        /// </summary>
        protected void Normalize(double[] data)
        {
            // Min and max come from the array itself, so its smallest value maps to 0 and its
            // largest to 1.
            double min = double.MaxValue;
            double max = double.MinValue;
            for (int i = 0; i < data.Length; i++)
            {
                min = Math.Min(min, data[i]);
                max = Math.Max(max, data[i]);
            }

            for (int i = 0; i < data.Length; i++)
            {
                data[i] = PDMatrix.Scale(data[i], min, max, 0, 1);
            }
        }

        /// <summary>
        /// Сортировать дискретный набор данных.
        /// </summary>
        protected virtual bool Sort => true;

        /// <summary>
        /// Содержит параметры распределения, из которого будут рассчитаны свойства.
        /// </summary>
        internal class DistributionParameters
        {
            public DistributionType Type { get; set; }
            public double[] Distrubution { get; set; }
            public Func<TransferMatrix, int, double[]> Selector { get; set; }
            /// <summary>
            /// Выбирает распределение
            /// </summary>
            public void Select(TransferMatrix data, int samples)
            {
                // The sample count is passed as the selector's length; a null Selector leaves
                // Distrubution null.
                Distrubution = Selector?.Invoke(data, samples);
            }

            internal double[] Curve(int count)
            {
                // Row 0 holds the bin index and row 1 the bin value, the data handed to the ASqr
                // interpolator.
                double[,] data = new double[2, Distrubution.Length];
                for (int i = 0; i < Distrubution.Length; i++)
                {
                    data[0, i] = i;
                    data[1, i] = Distrubution[i];
                }
                // The interpolator is sampled at count points spread from bin 0 to the last bin,
                // giving a curve of fixed length whatever the bin count.
                netExtensionLib.Asqr.ASqr interpolator = new netExtensionLib.Asqr.ASqr(data, Distrubution.Length, 1, 1, 1, 7);
                double[] result = new double[count];
                for (int i = 0; i < result.Length; i++)
                {
                    var k = PDMatrix.Scale(i, 0, result.Length - 1, 0, Distrubution.Length - 1);
                    result[i] = interpolator.Fi(k);
                }
                return result;
            }
        }

        /// <summary>
        /// Предоставляет структуру для хранения свойств.
        /// </summary>
        public class FeatureExtractorResult : IFeatureExtracrorResult
        {
            internal PDProcessor50100.Result Spectrum { get; set; }
            public double[] SpectrumVector { get; set; }

            private static double GetMax(double[] array)
            {
                // Starting at 0 means an array with no positive value returns 0.
                double max = 0;
                for (int i = 0; i < array.Length; i++)
                {
                    max = max > array[i] ? max : array[i];
                }
                return max;
            }

            internal void GetSpectrumVector(bool ratio)
            {
                if (ratio)
                {
                    var source = this.Spectrum.Source;
                    var clone = new double[source.Length];
                    clone = (double[])source.Clone();
                    // Bins 0 to 8 are zeroed in the copy, so max is the largest value from bin 9
                    // up; the ratios relate bins 4 and 8 to bin 0 and to that max. A zero divisor
                    // yields infinity or NaN in double arithmetic.
                    for (int i = 0; i <= 8; i++)
                        clone[i] = 0;
                    var max = GetMax(clone);
                    this.SpectrumVector = new double[] { source[4] / source[0], source[8] / source[0], source[8] / source[4], source[8] / max, source[4] / max };
                    return;
                }
                // Without ratio, one magnitude per spectrum component.
                var sub = new double[this.Spectrum.Components.Length];
                for (int i = 0; i < sub.Length; i++)
                {
                    sub[i] = this.Spectrum.Components[i].Magnitude;
                }
                this.SpectrumVector = sub;
            }

            internal bool Curve { get; set; } = true;
            #region Distribution properties

            /// <summary>
            /// Набор распределений
            /// </summary>
            internal DistributionParameters[] Distributions { get; set; }
            /// <summary>
            /// Only features holding a value enter GetVector, so the vector length depends on which
            /// ones the extractor set.
            /// </summary>
            internal double? AvgToMax { get; set; }
            internal double? AvgToRms { get; set; }
            internal double? Density { get; set; }

            #endregion

            /// <summary>
            /// Возвращает свойства, привеленные одномерному вещественному массиву.
            /// </summary>
            public double[] GetVector(IFeatureExtracror extractor)
            {
                // For PDFeatureExtracrorSRatioExtra with 10-point curves the vector holds Density,
                // AvgToMax, 5 ratios and 4 × 10 curve points, 47 values; for
                // PDFeatureExtracrorUnsortedLong 2 + 48 + 3 × 10 = 80.
                List<double> result = new List<double>();
                if (Density.HasValue)
                    result.Add(Density.Value);
                if (AvgToRms.HasValue)
                    result.Add(AvgToRms.Value);
                if (AvgToMax.HasValue)
                    result.Add(AvgToMax.Value);
                result.AddRange(SpectrumVector);
                // Falls back to 10 points when the extractor is not a PDFeatureExtracror,
                // otherwise uses its CurveCount.
                int cnt = 10;
                PDFeatureExtracror pdFeatureExtracror = extractor as PDFeatureExtracror;
                if (pdFeatureExtracror != null)
                {
                    cnt = pdFeatureExtracror.CurveCount;
                }
                for (int i = 0; i < Distributions.Length; i++)
                {
                    if (Curve)
                    {
                        result.AddRange(Distributions[i].Curve(cnt));
                    }
                    else
                    {
                        result.AddRange(Distributions[i].Distrubution);
                    }
                }
                // Any NaN replaces the whole vector with zeros of the same length, so its size
                // stays fixed.
                if (result.Any(r=> double.IsNaN(r)))
                {
                    return new double[result.Count];
                }
                return result.ToArray();
            }


        }

        /// <summary>
        /// Элемент распределения
        /// </summary>
        private struct DPt
        {
            public double X;
            public double Y;

            public DPt(double x, double y)
            {
                X = x;
                Y = y;
            }
        }

        /// <summary>
        /// Содержит описание одномерного дискретного распределения.
        /// </summary>
        internal enum DistributionType
        {
            AmpCount, PhaseCount, PhaseEnergy, PhaseAmp
        }
    }
}
