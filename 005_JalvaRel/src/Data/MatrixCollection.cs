/*
 * Groups the matrices of one device and merges another collection into it. Join pairs enabled
 * matrices by channel and HF flag. It then folds each partner's metadata and cells into the matrix
 * held here, rebinning amplitudes onto the widened range through Scale. Frequency and
 * ShiftAdditional are stored settings, defaulting to 50 and 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalvaRel.Data
{
    public class MatrixCollection : List<IPdMatrix>
    {
        /// <summary>
        /// Owner has a private setter and is set only here; PdMatrixTools reaches the device's
        /// frequency tables through it.
        /// </summary>
        public MatrixCollection(IPdDevice owner)
        {
            Owner = owner;
        }
        public IPdDevice Owner { get; private set; }

        double _shiftAdditional = 0d;
        public double ShiftAdditional
        {
            get { return _shiftAdditional; }
            set { _shiftAdditional = value; }
        }

        /// <summary>
        /// Частота для пересчета количества импульсов. Определяется в зависимости от версии прибора.
        /// </summary>
        double _frequency = 50d;
        public double Frequency
        {
            get { return _frequency; }
            set { _frequency = value; }
        }

        /// <summary>
        /// Maps value linearly from min..max onto minScale..maxScale and clamps the result.
        /// Example: 5 on 0..10 onto 0..100 gives 50, and 12 gives 120, clamped to 100. When max
        /// equals min the division yields NaN or infinity and the result is minScale.
        /// </summary>
        private static double Scale(double value, double min, double max, double minScale, double maxScale)
        {
            var result = (minScale + (value - min) / (max - min) * (maxScale - minScale));
            if (double.IsNaN(result) || double.IsInfinity(result))
                return minScale;

            if (result < minScale)
                return minScale;
            if (result > maxScale)
                return maxScale;
            return result;
        }

        /// <summary>
        /// NaN stands for not set; Join leaves it unchanged.
        /// </summary>
        public double TotalMeasurementLength { get; set; } = double.NaN;

        public void Join(MatrixCollection other)
        {
            // Any exception inside ends the join without being reported; pairs merged before it
            // keep their changes.
            try
            {
                // An empty collection takes other's matrix objects themselves, not copies, so
                // later joins change matrices that other also holds.
                if (Count == 0 && other.Count > 0)
                {
                    AddRange(other);
                    return;
                }
                // Inner join of enabled matrices on Channel, also requiring equal IsHf. A channel
                // listed twice on either side gives every pairing, so one matrix can absorb
                // several partners in turn. Matrices in other with no partner here are not added.
                var matrixJoin = from a in this.Where(i => i.IsEnabled)
                                 join b in other.Where(i => i.IsEnabled) on a.Channel equals b.Channel
                                 where a.IsHf == b.IsHf
                                 select (a, b);

                foreach (var matrix in matrixJoin)
                {
                    // Only DevicePdMatrix targets whose grid size matches the partner's are
                    // merged; other pairs are passed over.
                    if (matrix.Item1 is DevicePdMatrix a && a.Mx == matrix.Item2.Mx && a.My == matrix.Item2.My)
                    {
                        // The old range is saved before widening because this matrix's own Y rows
                        // were binned against it.
                        var minAmpBefore = a.MinAmp;
                        var maxAmpBefore = a.MaxAmp;
                        a.Amplitude = Math.Max(a.Amplitude, matrix.Item2.Amplitude);
                        a.Energy = a.Energy + matrix.Item2.Energy;
                        a.MeasurementLenght += matrix.Item2.MeasurementLenght; //Суммируются, т.к. приняты порознь
                        a.MinAmp = Math.Min(a.MinAmp, matrix.Item2.MinAmp);
                        a.MaxAmp = Math.Max(a.MaxAmp, matrix.Item2.MaxAmp);
                        a.PDI += matrix.Item2.PDI;
                        a.Q02mV = Math.Max(a.Q02mV, matrix.Item2.Q02mV);
                        // The dense grid sums counts from both matrices before they are written
                        // back as sparse cells.
                        var ranges = new int[a.Mx, a.My];
                        foreach (var i in a.Items)
                        {
                            if (i.Count != 0)
                            {
                                // Turns the row back into an amplitude on the old range, then
                                // rebins it on the new range. Example: with My 10, old range 0..90
                                // and new range 0..180, row 9 gives amplitude 90, then 4.5, and
                                // Math.Round's default to-even rounding gives row 4.
                                var y = (int)Math.Round(Scale(Scale(i.Y, 0, (a.My - 1), minAmpBefore, maxAmpBefore), a.MinAmp, a.MaxAmp, 0, (a.My - 1)));

                                ranges[i.X, y] += i.Count;
                            }
                        }
                        foreach (var i in matrix.Item2.Items)
                        {
                            if (i.Count != 0)
                            {
                                // Partner cells are unscaled with the partner's own range and
                                // rebinned on the merged one; X is kept as it is.
                                var y = (int)Math.Round(Scale(Scale(i.Y, 0, (matrix.Item2.My - 1), matrix.Item2.MinAmp, matrix.Item2.MaxAmp), a.MinAmp, a.MaxAmp, 0, (a.My - 1)));

                                ranges[i.X, y] += i.Count;
                            }
                        }
                        // Items are rebuilt in order of X, then Y, with empty cells dropped; a
                        // clone sharing this list sees the change too.
                        a.Items.Clear();
                        var cnt = 0;
                        for (var i = 0; i < a.Mx; i++)
                            for (var j = 0; j < a.My; j++)
                            {
                                cnt = ranges[i, j];
                                if (cnt != 0)
                                    a.Items.Add(new DevicePdMatrixItem { X = i, Y = j, Count = cnt });
                            }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
