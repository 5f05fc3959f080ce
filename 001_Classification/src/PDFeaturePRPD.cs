/*
 * Turns a PRPD transfer matrix into one numeric feature vector for the classifiers. GetFeatures
 * fills a FeatureExtractorResult in a fixed order. The spectrum and the phase energy come from the
 * unipolar copy of the matrix, and the fourth moment is taken of the phase energy. The spectrum
 * magnitudes are then min-max normalized in place, and the original matrix is binned onto a 20 by
 * 10 grid. GetVector concatenates the moment, the spectrum and the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalvaRel.Data;
using JalvaRel.PdExpert;

namespace Classification
{
    /// <summary>
    /// Спектрокорреляционное представление 
    /// + 
    /// n-й момент M
    /// </summary>
    internal class PDFeaturePRPD : IFeatureExtracror
    {
        public IFeatureExtracrorResult GetFeatures(TransferMatrix prpd)
        {
            var res = new FeatureExtractorResult();
            TransferMatrix unipolar = TransferMatrix.ToUnipolar(prpd);
            res.Spectrum = PDProcessor50100.ProcessMatrix(unipolar.Matrix, 50, 0.3);
            double[] phase = GetPhasePowerGraph(unipolar);
            res.M4 = MomentCalculator.Moment(phase, 4);
            // GetSpectrumVector must run before Normalize, because Normalize rescales
            // SpectrumVector in place to 0..1.
            res.GetSpectrumVector();
            Normalize(res.SpectrumVector);
            // The grid is built from the original prpd, not from the unipolar copy used above.
            res.SetPrpd(prpd);
            return res;
        }

        public class FeatureExtractorResult : IFeatureExtracrorResult
        {
            public double M4 { get; set; }
            public PDProcessor50100.Result Spectrum { get; set; }
            public double[] SpectrumVector { get; set; }

            public void GetSpectrumVector()
            {
                double[] result = new double[Spectrum.Components.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = Spectrum.Components[i].Magnitude;
                }
                SpectrumVector = result;
            }

            private double[] PRPD { get; set; }

            /// <summary>
            /// Flattens the 20 by 10 grid with x varying fastest, so cell (x 3, y 2) lands at index
            /// 2*20+3 = 43, and PRPD always holds 200 values.
            /// </summary>
            public void SetPrpd(TransferMatrix tm)
            {
                double[,] convertedTm = ConvertTransferMatrix(tm,
                    out int nmx, out int nmy);
                var temp = new List<double>();
                for (int j = 0; j < nmy; ++j)
                {
                    for (int i = 0; i < nmx; ++i)
                    {
                        temp.Add(convertedTm[i, j]);
                    }
                }
                PRPD = temp.ToArray();
            }

            /// <summary>
            /// Bins the source matrix onto a fixed 20 by 10 grid: each index of the first dimension
            /// is passed through PDMatrix.Scale onto 0..19 and each index of the second onto 0..9,
            /// then rounded to a bin.
            /// </summary>
            public static double[,] ConvertTransferMatrix(TransferMatrix tm,
                out int nmx, out int nmy)
            {
                int w = tm.Matrix.GetLength(0);
                int h = tm.Matrix.GetLength(1);
                nmx = 20;
                nmy = 10;
                var result = new double[nmx, nmy];
                double max = 0;
                for (int j = 0; j < w; j++)
                {
                    for (int i = 0; i < h; i++)
                    {
                        // Zero cells are skipped, but negative cells are still added.
                        if (tm.Matrix[j, i] != 0)
                        {
                            int nx = (int)Math.Round(PDMatrix.Scale(j, 0, w - 1,
                                0, nmx - 1));
                            int ny = (int)Math.Round(PDMatrix.Scale(i, 0, h - 1,
                                0, nmy - 1));
                            // Several source cells can round to the same bin, so their values are
                            // summed there.
                            result[nx, ny] += tm.Matrix[j, i];
                            max = Math.Max(result[nx, ny], max);
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Vector layout is M4 at index 0, then every spectrum magnitude, then the 200 grid
            /// values; SetPrpd and GetSpectrumVector must have run first, since AddRange throws on
            /// a null array.
            /// </summary>
            public double[] GetVector(IFeatureExtracror extractor)
            {
                List<double> resultList = new List<double>() { M4 };
                resultList.AddRange(SpectrumVector);
                resultList.AddRange(PRPD);
                return resultList.ToArray();
            }
        }

        /// <summary>
        /// Sums energy per phase bin: the first matrix dimension is scaled to 0..360 degrees and
        /// then to one of length bins (32 by default), and the second dimension is scaled to an
        /// amplitude between source.Min and source.Max.
        /// </summary>
        public static double[] GetPhasePowerGraph(TransferMatrix source, int length = 32)
        {
            // HF data uses the amplitude as is, other data passes through FromDbmsVolts first, and
            // either is weighted by the cell count.
            double Energy(double amp, bool isHf, double count)
            {
                if (isHf)
                {
                    return amp * count;
                }
                return amp.FromDbmsVolts() * count;
            }
            double[] phase = new double[length];
            int h = source.Matrix.GetLength(0);
            int w = source.Matrix.GetLength(1);
            for (int j = 0; j < h; ++j)
            {
                for (int i = 0; i < w; ++i)
                {
                    if (source.Matrix[j, i] > 0)
                    {
                        double a = PDMatrix.Scale(i, 0, w - 1, source.Min, source.Max);
                        int phi = (int)Math.Round(PDMatrix.Scale(PDMatrix.Scale(j, 0, h - 1, 0, 360), 0, 360, 0, length - 1));
                        phase[phi] += Energy(a, source.IsHf, source.Matrix[j, i]);
                    }
                }
            }
            return phase;
        }

        /// <summary>
        /// Min-max scales the array in place to 0..1 through PDMatrix.Scale; an empty array is left
        /// unchanged.
        /// </summary>
        private static void Normalize(double[] data)
        {
            double min = double.MaxValue, max = double.MinValue;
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
    }
}
