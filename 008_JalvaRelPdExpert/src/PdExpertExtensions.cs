using System;
using System.Collections.Generic;
using System.Linq;
using JalvaRel.Data;

namespace JalvaRel.PdExpert
{
    public static class PdExpertExtensions
    {
        private enum CelterType
        {
            Amp,
            Phase
        }
        
        private static readonly double POWM6 = Math.Pow(10, -6);
        
        private static readonly double SQRT3 = Math.Sqrt(3);

        public static double AmpAbs(this IComplexPulse pulse)
        {
            return Math.Abs( AmpVolts(pulse));
        }

        internal static double AmpSum(this IEnumerable<IComplexPulse> pulses)
        {
            // HF amplitudes are summed as magnitudes; UHF amplitudes in dBm are first converted to
            // watts, because dBm values cannot be added directly.
            if (pulses.IsHF())
            {
                return pulses.Sum(p => Math.Abs(p.ActualAmplitude));
            }

            return pulses.Sum(p => Math.Abs(FromDbmsPwr( p.ActualAmplitude)));
        }

        internal static double FreqAvg(this IEnumerable<IComplexPulse> pulses)
        {
            var period = pulses.Average(p => p.Polarity > 0 ? p.PosFreq : p.NegFreq);
            // The averaged value is treated as a half-period in nanoseconds: frequency in MHz = 1
            // / (2 · period · 1e-9) / 1e6; e.g. 50 gives 10 MHz.
            return 1d / (period * 2f / 1e9) / 1e6;
        }

        internal static double AmpVolts(this IComplexPulse pulse)
        {
            if (!pulse.Owner.IsHF)
            {
                return FromDbmsVolts(pulse.ActualAmplitude);
            }

            return pulse.ActualAmplitude;
        }

        /// <summary>
        /// Bins pulses into a count1 × count2 grid: duration along the first axis and frequency
        /// along the second, each scaled between the smallest and largest value present. mcX and
        /// mcY give the cell with the greatest AmpSum, or stay -1 when there are no pulses.
        /// </summary>
        public static PulseMatrixItem[,] BuildMatrix(this IComplexPulse[] filtered, double resolution,
            IPdChannel<IComplexPulse> owner, out int mcX, out int mcY)
        {
            mcX = -1;
            mcY = -1;
            int count1 = ((IPdDevice) owner.Owner).MatrixSettings.Hf.Mx;
            int count2 = ((IPdDevice) owner.Owner).MatrixSettings.Hf.My;
            if (!owner.IsHF)
            {
                count1 = ((IPdDevice) owner.Owner).MatrixSettings.Uhf.Mx;
                count2 = ((IPdDevice) owner.Owner).MatrixSettings.Uhf.My;
            }

            int index1;
            int index2;
            var array = new PulseMatrixItem[count1, count2];
            double num1 = 0.0;
            if (filtered.Length == 0)
            {
                return array;
            }

            float num2 = filtered.Max<IComplexPulse>((Func<IComplexPulse, float>) (p => p.Duration));
            float num3 = filtered.Min<IComplexPulse>((Func<IComplexPulse, float>) (p => p.Duration));
            double num4 = filtered.Max<IComplexPulse>((Func<IComplexPulse, double>) (p => p.GetFrequency()));
            double num5 = filtered.Min<IComplexPulse>((Func<IComplexPulse, double>) (p => p.GetFrequency()));


            foreach (IComplexPulse pulse in filtered)
            {
                // If every duration is equal, Scale meets 0/0 and returns 0, so all pulses land in
                // the first row.
                index1 = (int) Scale(pulse.Duration, num3, num2, 0.0, (double) (count1 - 1));
                index2 = (int) Scale(pulse.GetFrequency(), num5, num4, 0.0, (double) (count2 - 1));
                if (index1 >= 0 && index2 >= 0 && index1 <= count1 - 1 && index2 <= count2 - 1)
                {
                    PulseMatrixItem pulseMatrixItem = array[index1, index2];
                    if (pulseMatrixItem == null)
                    {
                        pulseMatrixItem = new PulseMatrixItem(index1, index2);
                        array[index1, index2] = pulseMatrixItem;
                    }

                    // Pulses are added without recalculation; each cell is recalculated once in
                    // the pass below before its AmpSum is read.
                    pulseMatrixItem.AddNoRecalculate(pulse);
                }
            }

            for (int index3 = 0; index3 < count1; ++index3)
            {
                for (int index4 = 0; index4 < count2; ++index4)
                {
                    if (array[index3, index4] != null)
                    {
                        array[index3, index4].HandleChildrenChange();
                        // Strict > keeps the first cell found when AmpSum ties.
                        if (array[index3, index4].AmpSum > num1)
                        {
                            num1 = array[index3, index4].AmpSum;
                            mcX = index3;
                            mcY = index4;
                        }
                    }
                }
            }

            return array;
        }

        public static double FromVoltsToDbms(this double v)
        {
            // dBm across 50 Ω: 10·log10(V² / 50 · 1000). For example, 1 V gives about 13.01 dBm.
            return 10.0 * Math.Log(Math.Pow(v, 2.0) * 1000.0 / 50.0) / Math.Log(10.0);
        }

        public static double FromDbmsPwr(this double ampInDbm)
        {
            // dBm to watts: 10^((dBm - 30) / 10); 0 dBm is 1 mW.
            return Math.Pow(10.0, (ampInDbm - 30.0) / 10.0);
        }

        public static double FromDbmsPwr(this float ampInDbm)
        {
            return Math.Pow(10.0, (ampInDbm - 30.0) / 10.0);
        }

        public static double PowerToVolts(this double p)
        {
            return Math.Sqrt(50.0 * p);
        }

        public static double VoltsToPower(this double v)
        {
            return Math.Pow(v, 2.0) / 50.0;
        }

        public static double FromDbmsVolts(this double ampInDbm)
        {
            // Volts across 50 Ω: √(50 · P). For 0 dBm that is √0.05, about 0.224 V.
            return Math.Sqrt(50.0 * FromDbmsPwr(ampInDbm));
        }

        public static double FromDbmsVolts(this float ampInDbm)
        {
            return Math.Sqrt(50.0 * FromDbmsPwr(ampInDbm));
        }

        public static IEnumerable<IComplexPulse> GetInAmpRange(this IEnumerable<IComplexPulse> pulses, double amp,
            double percent)
        {
            // Bounds are exclusive: a pulse whose magnitude is exactly amp ± amp·percent is not
            // returned.
            double num1 = Math.Abs(amp * percent);
            double num2 = 0.0;
            foreach (IComplexPulse pulse in pulses)
            {
                num2 = Math.Abs(pulse.AmpVolts());
                if (num2 > amp - num1 && num2 < amp + num1)
                    yield return pulse;
            }
        }

        internal static IPdChannel<IComplexPulse> GetOwner(this IEnumerable<IComplexPulse> pulses)
        {
            if (!pulses.Any<IComplexPulse>())
            {
                return null;
            }

            return pulses.First<IComplexPulse>().Owner;
        }

        /// <summary>
        /// HF: amplitude sum × Sens × RatedVoltage × 0.001 / √3 / MeasureLength. UHF: linear power
        /// sum × 1e6 / MeasureLength. A zero length or other NaN/infinite result yields 0 instead
        /// of propagating.
        /// </summary>
        internal static double GetPdi(this IPdChannel<IComplexPulse> owner, double ampSum)
        {
            double num = ampSum * (!owner.IsHF
                ? 1000000.0 / owner.MeasureLength
                : (double) owner.Sens * owner.RatedVoltage * 0.001 / SQRT3 / owner.MeasureLength);
            if (double.IsNaN(num) || double.IsInfinity(num))
            {
                return 0.0;
            }

            return num;
        }

        internal static double GetPdi(this IPdMatrix owner, double ampSum)
        {
            double num = ampSum * (!owner.IsHf
                ? 1000000.0 / owner.MeasurementLenght
                : (double) owner.Sens * owner.RatedVoltage * 0.001 / SQRT3 / owner.MeasurementLenght);
            if (double.IsNaN(num) || double.IsInfinity(num))
            {
                return 0.0;
            }

            return num;
        }

        internal static PowerCenter[] GetPowerCenter(this IEnumerable<IComplexPulse> pulses, PdRange range,
            int subrangeCount)
        {
            PowerCenter[] powerCenterArray = new PowerCenter[subrangeCount];
            int index;
            // Equal bounds fall into the wrapped branch and are treated as a full 360-degree
            // circle.
            if ((double) range.From < (double) range.To)
            {
                double num1 = (range.To - range.From) / (double) subrangeCount;
                for (index = 0; index < subrangeCount; ++index)
                    powerCenterArray[index] = pulses.GetPowerCenter((double) range.From + num1 * (double) index,
                        (double) range.From + num1 * (double) (index + 1));
            }
            else
            {
                // Wrapped span, e.g. from 300 to 60 is 360 - 300 + 60 = 120 degrees; each subrange
                // bound is taken modulo 360 so later subranges continue from 0.
                double num1 = (360.0 - (double) range.From + range.To) / (double) subrangeCount;
                for (index = 0; index < subrangeCount; ++index)
                    powerCenterArray[index] = pulses.GetPowerCenter(
                        ((double) range.From + num1 * (double) index) % 360.0,
                        ((double) range.From + num1 * (double) (index + 1)) % 360.0);
            }

            return powerCenterArray;
        }

        internal static PowerCenter GetPowerCenter(this IEnumerable<IComplexPulse> pulses, double from, double to)
        {
            double actual1 = 0.0;
            double actual2 = 0.0;
            double num1 = 0.0;
            double num2 = 0.0;
            double num3 = 0.0;
            double num4 = 0.0;
            // A range with from > to wraps past 360, e.g. 300..60, and is split into (from, 360)
            // and (0, to). Bounds are exclusive, so pulses exactly at from, to, 0 or 360 are left
            // out.
            if ((double) from > (double) to)
            {
                IComplexPulse[] array1 = pulses.Where<IComplexPulse>((Func<IComplexPulse, bool>) (p =>
                {
                    if ((double) p.Phase > 0.0)
                        return (double) p.Phase < (double) to;
                    return false;
                })).ToArray<IComplexPulse>();
                IComplexPulse[] array2 = pulses.Where<IComplexPulse>((Func<IComplexPulse, bool>) (p =>
                {
                    if ((double) p.Phase > (double) from)
                        return (double) p.Phase < 360.0;
                    return false;
                })).ToArray<IComplexPulse>();
                int length1 = array1.Length;
                int length2 = array2.Length;
                if (length1 != 0 || length2 != 0)
                {
                    num4 = array1.Power() + array2.Power();
                    // The tail above from is placed before the head below to, so both halves are
                    // walked in wrapped order; each half is sorted on its own, so the amplitude
                    // walk is not globally ordered.
                    num2 = array2.OrderBy<IComplexPulse, double>((Func<IComplexPulse, double>) (i => i.AmpAbs()))
                        .Concat<IComplexPulse>((IEnumerable<IComplexPulse>) array1.OrderBy<IComplexPulse, double>(
                            (Func<IComplexPulse, double>) (i => i.AmpAbs()))).GetCenter(num4 / 2.0,
                            PdExpertExtensions.CelterType.Amp, out actual1);
                    num1 = array2.OrderBy<IComplexPulse, double>((Func<IComplexPulse, double>) (i => i.Phase))
                        .Concat<IComplexPulse>(
                            (IEnumerable<IComplexPulse>) array1.OrderBy<IComplexPulse, double>(
                                (Func<IComplexPulse, double>) (i => i.Phase)))
                        .GetCenter(num4 / 2.0, PdExpertExtensions.CelterType.Phase, out actual2);
                    // Power held by pulses within ±15% of the centre amplitude.
                    num3 = array1.GetInAmpRange(num2, 0.15).Power() + array2.GetInAmpRange(num2, 0.15).Power();
                }
            }
            else
            {
                IComplexPulse[] array = pulses.Where<IComplexPulse>((Func<IComplexPulse, bool>) (p =>
                {
                    if ((double) p.Phase > (double) from)
                        return (double) p.Phase < (double) to;
                    return false;
                })).ToArray<IComplexPulse>();
                if (array.Length != 0)
                {
                    num4 = array.Power();
                    num2 = array.OrderBy<IComplexPulse, double>((Func<IComplexPulse, double>) (i => i.AmpAbs())).GetCenter(num4 / 2.0, PdExpertExtensions.CelterType.Amp, out actual1);
                    num1 = array.OrderBy<IComplexPulse, double>((Func<IComplexPulse, double>) (i => i.Phase)).GetCenter(num4 / 2.0, PdExpertExtensions.CelterType.Phase, out actual2);
                    num3 = array.GetInAmpRange(num2, 0.15).Power();
                }
            }

            // For HF the centre amplitude is scaled by channel sensitivity; UHF stays in volts
            // converted from dBm.
            return new PowerCenter(pulses.IsHF() ? (num2 * pulses.GetSens()) : num2, num1, from, to, num3, num4,
                actual1);
        }

        internal static PowerCenter GetPowerCenter(this IEnumerable<IComplexPulse> pulses, PdRange range)
        {
            return pulses.GetPowerCenter(range.From, range.To);
        }

        public static double GetQ02(this IEnumerable<float> data, TimeSpan lenght, bool absAmp, double freq,
            bool isUhf)
        {
            double num = 1.0 / freq;
            if (lenght.TotalSeconds > 0.0)
            {
                float[] array = data.OrderBy<float, float>((Func<float, float>) (i =>
                    {
                        if (!absAmp)
                            return i;
                        return Math.Abs(i);
                    }))
                    .ToArray<float>();
                if (array.Length != 0)
                {
                    // Target count is a fifth of the periods in the measurement; e.g. 2 s at 50 Hz
                    // gives round(2 / 0.02 * 0.2) = 20, so the 20th largest value is returned.
                    int len = (int) Math.Round(lenght.TotalSeconds / num * 0.2, 0);
                    if (QF(ref len, array.Length))
                        return isUhf ? -75.0 : 0.0;
                    // The array is ascending, so Length - len indexes the len-th largest value; QF
                    // has already guaranteed 1 <= len <= Length.
                    return array[array.Length - len];
                }
            }

            return isUhf ? -75.0 : 0.0;
        }

        public static double GetQ02(this IEnumerable<double> data, TimeSpan lenght, bool absAmp, double freq,
            bool isUhf)
        {
            double num = 1.0 / freq;
            if (lenght.TotalSeconds > 0.0)
            {
                double[] array = data.OrderBy<double, double>((Func<double, double>) (i =>
                    {
                        if (!absAmp)
                            return i;
                        return Math.Abs(i);
                    }))
                    .ToArray<double>();
                if (array.Length != 0)
                {
                    int len = (int) Math.Round(lenght.TotalSeconds / num * 0.2, 0);
                    if (QF(ref len, array.Length))
                        return isUhf ? -75.0 : 0.0;
                    return array[array.Length - len];
                }
            }

            return isUhf ? -75.0 : 0.0;
        }

        public static double GetQ02(this IEnumerable<IComplexPulse> data)
        {
            IComplexPulse complexPulse = data.FirstOrDefault<IComplexPulse>();
            if (complexPulse != null && complexPulse.Owner is PdChannel<IComplexPulse> owner)
            {
                if (((IPdDevice) owner.Owner).Attributes.CalculationMode ==
                    PdDeviceAttributes.PDCalculationMode.Window)
                {
                    return AmpWindowCalculator.CalculateQ02WindowMv(
                               owner.MeasureLength / ((IPdDevice) owner.Owner).Period * 0.2, data) /
                           1000.0;
                }

                // HF amplitudes are signed volts and are ranked by magnitude; UHF amplitudes are
                // dBm, where larger is always stronger, so they are ranked as they are.
                IComplexPulse[] array = (owner.IsHF
                        ? data.OrderBy<IComplexPulse, double>((Func<IComplexPulse, double>) (i =>
                            Math.Abs(i.ActualAmplitude)))
                        : data.OrderBy<IComplexPulse, double>((Func<IComplexPulse, double>) (i =>
                            i.ActualAmplitude)))
                    .ToArray<IComplexPulse>();
                int len = (int) Math.Round(owner.MeasureLength / ((IPdDevice) owner.Owner).Period * 0.2,
                    0);
                if (QF(ref len, array.Length))
                {
                    if (!owner.IsHF)
                    {
                        return -75.0;
                    }

                    return 0.0;
                }

                if (!owner.IsHF)
                {
                    return array[array.Length - len].ActualAmplitude;
                }

                return Math.Abs(array[array.Length - len].ActualAmplitude);
            }

            return 0.0;
        }

        public static double GetQ02(this IPdMatrix matrix, Q02CalculationMode mode)
        {
            // Target pulse count is a fifth of the periods in the measurement: MeasurementLenght *
            // Freq * 0.2. For 1 s at 50 Hz that is 10 pulses; cells are walked from the largest
            // amplitude down until their counts reach it.
            int num1 = (int) Math.Round(matrix.MeasurementLenght / (1.0 / matrix.Freq) * 0.2, 0);
            int num2 = 0;
            switch (mode)
            {
                case Q02CalculationMode.BothUhf:
                    // Cell row Y is mapped linearly from 0..My-1 onto MinAmp..MaxAmp, so each cell
                    // stands for one amplitude level weighted by its pulse count.
                    using (IEnumerator<w<double, int>> enumerator = matrix.Items.Select((Func<DevicePdMatrixItem, w<double, int>>) (i => new w<double, int>(Scale(i.Y, 0.0, (double) (matrix.My - 1), matrix.MinAmp, matrix.MaxAmp), i.Count))).OrderByDescending((Func<w<double, int>, double>) (p => p.A)).GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            w<double, int> current = enumerator.Current;
                            num2 += current.C;
                            if (num2 >= num1)
                                return current.A;
                        }

                        break;
                    }

                case Q02CalculationMode.BothHF:
                    using (IEnumerator<w<double, int>>
                           enumerator = matrix.Items.Select((Func<DevicePdMatrixItem, w<double, int>>) (i => new w<double, int>(Math.Abs(Scale(i.Y, 0.0, (double) (matrix.My - 1), matrix.MinAmp, matrix.MaxAmp)), i.Count))).OrderByDescending((Func<w<double, int>, double>) (p => p.A)).GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            w<double, int> current = enumerator.Current;
                            num2 += current.C;
                            if (num2 >= num1)
                                return current.A;
                        }

                        break;
                    }

                case Q02CalculationMode.NegativeAbs:
                    using (IEnumerator<w<double, int>> enumerator = matrix.Items.Select((Func<DevicePdMatrixItem, w<double, int>>) (i => new w<double, int>(Scale(i.Y, 0.0, (double) (matrix.My - 1), matrix.MinAmp, matrix.MaxAmp), i.Count))).Where((Func<w<double, int>, bool>) (i => i.A < 0.0)).OrderBy((Func<w<double, int>, double>) (p => p.A)).GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            w<double, int> current = enumerator.Current;
                            num2 += current.C;
                            if (num2 >= num1)
                                return current.A;
                        }

                        break;
                    }

                case Q02CalculationMode.PositiveAbs:
                    using (IEnumerator<w<double, int>> enumerator = matrix.Items.Select((Func<DevicePdMatrixItem, w<double, int>>) (i => new w<double, int>(Scale(i.Y, 0.0, (double) (matrix.My - 1), matrix.MinAmp, matrix.MaxAmp), i.Count))).Where((Func<w<double, int>, bool>) (i => i.A > 0.0)).OrderByDescending((Func<w<double, int>, double>) (p => p.A)).GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            w<double, int> current = enumerator.Current;
                            num2 += current.C;
                            if (num2 >= num1)
                                return current.A;
                        }

                        break;
                    }
            }

            // When no mode reaches the target count, the result is the floor value: 0 for HF and
            // -75 (dBm) for UHF, matching the other Q02 overloads.
            if (matrix.IsHf)
                return 0.0;
            return -75.0;
        }

        /// <summary>
        /// Returns true when no quantile can be taken: negative target, empty data, or a target
        /// above the number of samples. A target of 0 is raised to 1 so that array[Length - c]
        /// stays in bounds and picks the largest value.
        /// </summary>
        private static bool QF(ref int c, int len)
        {
            if (c < 0)
                return true;
            if (len == 0)
                return true;
            if (c > len)
                return true;
            if (c == 0)
                c = 1;
            return false;
        }

        public static double GetQ02Signed(this IEnumerable<IComplexPulse> data, bool absAmp)
        {
            IComplexPulse complexPulse = data.FirstOrDefault<IComplexPulse>();
            if (complexPulse != null && complexPulse.Owner is PdChannel<IComplexPulse> owner)
            {
                if (((IPdDevice) owner.Owner).Attributes.CalculationMode ==
                    PdDeviceAttributes.PDCalculationMode.Window)
                {
                    double num = AmpWindowCalculator.CalculateQ02WindowMv(
                                    owner.MeasureLength / ((IPdDevice) owner.Owner).Period * 0.2,
                                    data) / 1000.0;
                    // The window result is unsigned, so its sign is taken from the first pulse
                    // only.
                    if ((double) complexPulse.ActualAmplitude > 0.0)
                        return num;
                    return num * -1.0;
                }

                IComplexPulse[] array = data
                    .OrderBy<IComplexPulse, double>(
                        (Func<IComplexPulse, double>) (i => !absAmp
                            ? (double) i.ActualAmplitude
                            : Math.Abs(i.ActualAmplitude)))
                    .ToArray<IComplexPulse>();
                int len = (int) Math.Round(owner.MeasureLength / ((IPdDevice) owner.Owner).Period * 0.2,
                    0);
                if (QF(ref len, array.Length))
                    return 0.0;
                return (double) array[array.Length - len].ActualAmplitude;
            }

            return 0.0;
        }

        /// <summary>
        /// An empty sequence, or one whose first pulse has no owner, counts as HF; only the first
        /// pulse is checked.
        /// </summary>
        public static bool IsHF(this IEnumerable<IComplexPulse> pulses)
        {
            if (!pulses.Any<IComplexPulse>())
            {
                return true;
            }

            if (pulses.First<IComplexPulse>().Owner == null)
            {
                return true;
            }
        
            return pulses.First<IComplexPulse>().Owner.IsHF;
        }

        public static double Power(this IEnumerable<IComplexPulse> pulses)
        {
            IPdChannel<IComplexPulse> owner = pulses.GetOwner();
            if (owner == null)
            {
                return 0.0;
            }

            if (((IPdDevice) owner.Owner).Attributes.CalculationMode ==
                PdDeviceAttributes.PDCalculationMode.Window)
            {
                return AmpWindowCalculator.Power(owner, pulses);
            }

            return owner.GetPdi(pulses.AmpSum());
        }

        public static double Power(this IPdMatrix pulses)
        {

            double pSum = 0;
            if (pulses.IsHf)
            {
                foreach (var pulse in pulses.Items)
                {
                    // HF cells add count × |amplitude|; UHF cells convert the dBm level to watts
                    // first, matching AmpSum for single pulses.
                    pSum += pulse.Count * Math.Abs(Scale(pulse.Y, 0.0, pulses.My - 1, pulses.MinAmp,
                                  pulses.MaxAmp));
                }
            }
            else
            {
                foreach (var devicePdMatrixItem in pulses.Items)
                {
                    pSum += devicePdMatrixItem.Count * Math.Abs(
                                (Math.Pow(10.0,
                                    (Scale(devicePdMatrixItem.Y, 0.0, pulses.My - 1, pulses.MinAmp,
                                         pulses.MaxAmp) - 30.0) / 10.0)));
                }
            }

            return pulses.GetPdi(pSum);
        }

        public static double PwrAbs(this IComplexPulse pulse)
        {
            if (pulse.Owner.IsHF)
            {
                return Math.Abs(pulse.ActualAmplitude);
            }

            return Math.Abs(Math.Pow(10.0, (pulse.ActualAmplitude - 30.0) / 10.0));
        }

        public static IComplexPulse[] UseDedviceFilters(this IEnumerable<IComplexPulse> source)
        {
            // Filtering runs in parallel with PLINQ, so the result order may not match the source
            // order.
            return source.AsParallel<IComplexPulse>()
                        .Where<IComplexPulse>((Func<IComplexPulse, bool>) (p => p.CanUsePulse()))
                .ToArray<IComplexPulse>();
        }

        /// <summary>
        /// Walks the pulses in their given order, adding power until the running intensity exceeds
        /// halfTotal, i.e. the median by power. Returns the midpoint between the crossing pulse and
        /// the one before it, or the crossing value alone if it is the first. Returns 0 when the
        /// sum never crosses, including for empty input.
        /// </summary>
        private static double GetCenter(this IEnumerable<IComplexPulse> orderedPulses, double halfTotal,
            PdExpertExtensions.CelterType type, out double actual)
        {
            actual = 0.0;
            IComplexPulse pulse1 = (IComplexPulse) null;
            double ampSum = 0.0;
            foreach (IComplexPulse pulse2 in orderedPulses)
            {
                ampSum += pulse2.PwrAbs();
                // Intensity is recomputed for the running sum so that it can be compared with
                // halfTotal, which was computed the same way through GetPdi.
                if (pulse2.Owner.GetPdi(ampSum) > halfTotal)
                {
                    switch (type)
                    {
                        case PdExpertExtensions.CelterType.Amp:
                            actual = pulse2.ActualAmplitude;
                            if (pulse1 == null)
                                return Math.Abs(pulse2.AmpVolts());
                            return (Math.Abs(pulse2.AmpVolts()) +
                                    Math.Abs(pulse1.AmpVolts())) / 2.0;
                        case PdExpertExtensions.CelterType.Phase:
                            actual = pulse2.Phase;
                            if (pulse1 == null)
                                return pulse2.Phase;
                            return ((pulse2.Phase + pulse1.Phase + (pulse1.Phase > pulse2.Phase ? 360.0 : 0.0)) / 2.0) % 360.0;
                        default:
                            return 0.0;
                    }
                }

                pulse1 = pulse2;
            }

            return 0.0;
        }

        private static double GetSens(this IEnumerable<IComplexPulse> pulses)
        {
            IPdChannel<IComplexPulse> owner = pulses.GetOwner();
            if (owner != null && owner.IsHF)
            {
                return (double) owner.Sens;
            }

            return 1.0;
        }

        /// <summary>
        /// Linear map from min..max onto minScale..maxScale, clamped at both ends. A zero-width
        /// source range gives NaN or infinity, which maps to minScale.
        /// </summary>
        private static double Scale(double value, double min, double max, double minScale, double maxScale)
        {
            double num = minScale + (value - min) / (max - min) * (maxScale - minScale);
            if (double.IsNaN(num) || double.IsInfinity(num))
                return minScale;
            if (num < minScale)
                return minScale;
            if (num > maxScale)
                return maxScale;
            return num;
        }
        
    }
}
