/*
 * Extension methods that turn partial-discharge pulse amplitudes into power and index figures for
 * a channel or a device matrix. On HF channels the raw amplitude is used as is. On other channels
 * it is read as dBm and converted to watts or to volts across 50 ohms. Summed power goes through
 * GetPdi, which scales it by measurement length and, on HF, by Sens and RatedVoltage. The methods
 * also build a duration/frequency grid, find amplitude and phase centres over phase slices, and
 * take Q02 from the value ranked about 0.2 × (measurement length / period) from the top. In Window
 * calculation mode, Power and the pulse Q02 methods call AmpWindowCalculator instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalvaRel.Data;

namespace JalvaRel.PdExpert
{
    public static class PdExpertExtensions
    {
        /// <summary>
        /// Chooses what GetCenter returns at the crossing pulse: an amplitude centre or a phase
        /// centre.
        /// </summary>
        private enum CelterType
        {
            Amp,
            Phase
        }
        
        private static readonly double POWM6 = Math.Pow(10, -6);
        
        /// <summary>
        /// Divisor in the HF branch of both GetPdi overloads.
        /// </summary>
        private static readonly double SQRT3 = Math.Sqrt(3);

        /// <summary>
        /// Magnitude of the pulse amplitude in volts. GetPowerCenter uses it as the sort key for
        /// the amplitude centre.
        /// </summary>
        public static double AmpAbs(this IComplexPulse pulse)
        {
            return Math.Abs( AmpVolts(pulse));
        }

        /// <summary>
        /// HF sums raw magnitudes. Otherwise each amplitude is read as dBm and turned into watts,
        /// so 0 dBm adds 0.001. IsHF is true for an empty sequence, so an empty input sums to 0.
        /// </summary>
        internal static double AmpSum(this IEnumerable<IComplexPulse> pulses)
        {
            if (pulses.IsHF())
            {
                return pulses.Sum(p => Math.Abs(p.ActualAmplitude));
            }

            return pulses.Sum(p => Math.Abs(FromDbmsPwr( p.ActualAmplitude)));
        }

        /// <summary>
        /// Pulses with Polarity above 0 use PosFreq, and all others use NegFreq. An average of 50
        /// gives 1 / (100 / 1e9) / 1e6 = 10. Average throws on an empty sequence.
        /// </summary>
        internal static double FreqAvg(this IEnumerable<IComplexPulse> pulses)
        {
            var period = pulses.Average(p => p.Polarity > 0 ? p.PosFreq : p.NegFreq);
            return 1d / (period * 2f / 1e9) / 1e6;
        }

        /// <summary>
        /// Keeps the sign of an HF amplitude. A non-HF dBm value comes back as a positive voltage,
        /// for example 0 dBm gives about 0.2236. Owner must not be null.
        /// </summary>
        internal static double AmpVolts(this IComplexPulse pulse)
        {
            if (!pulse.Owner.IsHF)
            {
                return FromDbmsVolts(pulse.ActualAmplitude);
            }

            return pulse.ActualAmplitude;
        }

        /// <summary>
        /// The grid size comes from the device's Hf or Uhf matrix settings. Each pulse goes to a
        /// cell by its duration (first index) and frequency (second index), each scaled linearly
        /// between the filtered set's own min and max. mcX/mcY return the cell with the largest
        /// AmpSum. owner.Owner must be an IPdDevice or the cast throws.
        /// </summary>
        public static PulseMatrixItem[,] BuildMatrix(this IComplexPulse[] filtered, double resolution,
            IPdChannel<IComplexPulse> owner, out int mcX, out int mcY)
        {
            // -1 means no cell was chosen. This holds for empty input or when no cell has AmpSum
            // above 0.
            mcX = -1;
            mcY = -1;
            int count1 = ((IPdDevice) owner.Owner).MatrixSettings.Hf.Mx;
            int count2 = ((IPdDevice) owner.Owner).MatrixSettings.Hf.My;
            if (!owner.IsHF)
            {
                count1 = ((IPdDevice) owner.Owner).MatrixSettings.Uhf.Mx;
                count2 = ((IPdDevice) owner.Owner).MatrixSettings.Uhf.My;
            }

            int durationIndex;
            int frequencyIndex;
            // Cells stay null until a pulse lands in them.
            var matrix = new PulseMatrixItem[count1, count2];
            double maxAmpSum = 0.0;
            // Returning early avoids Max/Min on an empty array, which would throw.
            if (filtered.Length == 0)
            {
                return matrix;
            }

            float maxDuration = filtered.Max(p => p.Duration);
            float minDuration = filtered.Min(p => p.Duration);
            double maxFrequency = filtered.Max(p => p.GetFrequency());
            double minFrequency = filtered.Min(p => p.GetFrequency());


            foreach (IComplexPulse pulse in filtered)
            {
                // Truncation bins the values. With durations 10..30 and count1 = 5, a duration of
                // 20 gives 0 + 10/20 × 4 = 2, and the max goes to the last column. If all
                // durations are equal, 0/0 is NaN and Scale returns 0.
                durationIndex = (int) Scale(pulse.Duration, minDuration, maxDuration, 0.0, count1 - 1);
                frequencyIndex = (int) Scale(pulse.GetFrequency(), minFrequency, maxFrequency, 0.0, count2 - 1);
                // Scale already clamps the index. This check only drops pulses when a dimension is
                // 0, because then the clamped index 0 is still outside the array.
                if (durationIndex >= 0 && frequencyIndex >= 0 && durationIndex <= count1 - 1 && frequencyIndex <= count2 - 1)
                {
                    PulseMatrixItem pulseMatrixItem = matrix[durationIndex, frequencyIndex];
                    if (pulseMatrixItem == null)
                    {
                        pulseMatrixItem = new PulseMatrixItem(durationIndex, frequencyIndex);
                        matrix[durationIndex, frequencyIndex] = pulseMatrixItem;
                    }

                    // Cells are filled first. The second pass calls HandleChildrenChange on each
                    // filled cell before its AmpSum is compared.
                    pulseMatrixItem.AddNoRecalculate(pulse);
                }
            }

            for (int x = 0; x < count1; ++x)
            {
                for (int y = 0; y < count2; ++y)
                {
                    if (matrix[x, y] != null)
                    {
                        matrix[x, y].HandleChildrenChange();
                        // The strict comparison keeps the first maximum in x-then-y order when
                        // cells tie.
                        if (matrix[x, y].AmpSum > maxAmpSum)
                        {
                            maxAmpSum = matrix[x, y].AmpSum;
                            mcX = x;
                            mcY = y;
                        }
                    }
                }
            }

            return matrix;
        }

        /// <summary>
        /// dBm across 50 ohms is 10·log10(v²/50 × 1000). 1 V gives about 13.01, and 0 V gives
        /// negative infinity.
        /// </summary>
        public static double FromVoltsToDbms(this double v)
        {
            return 10.0 * Math.Log(Math.Pow(v, 2.0) * 1000.0 / 50.0) / Math.Log(10.0);
        }

        /// <summary>
        /// 30 dBm gives 1 W, and 0 dBm gives 0.001 W.
        /// </summary>
        public static double FromDbmsPwr(this double ampInDbm)
        {
            return Math.Pow(10.0, (ampInDbm - 30.0) / 10.0);
        }

        /// <summary>
        /// Same formula for float input, which is widened to double.
        /// </summary>
        public static double FromDbmsPwr(this float ampInDbm)
        {
            return Math.Pow(10.0, (ampInDbm - 30.0) / 10.0);
        }

        /// <summary>
        /// Inverse of VoltsToPower for a 50 ohm load. A negative power gives NaN.
        /// </summary>
        public static double PowerToVolts(this double p)
        {
            return Math.Sqrt(50.0 * p);
        }

        public static double VoltsToPower(this double v)
        {
            return Math.Pow(v, 2.0) / 50.0;
        }

        /// <summary>
        /// dBm to watts, then V = √(50·P). The result is always non-negative, for example 0 dBm
        /// gives √0.05 ≈ 0.2236.
        /// </summary>
        public static double FromDbmsVolts(this double ampInDbm)
        {
            return Math.Sqrt(50.0 * FromDbmsPwr(ampInDbm));
        }

        public static double FromDbmsVolts(this float ampInDbm)
        {
            return Math.Sqrt(50.0 * FromDbmsPwr(ampInDbm));
        }

        /// <summary>
        /// Lazily yields pulses whose |AmpVolts| lies strictly inside amp ± |amp·percent|. With amp
        /// 0.2 and percent 0.15 the window is (0.17, 0.23). With amp 0 the window is empty. The
        /// source is enumerated again on each call.
        /// </summary>
        public static IEnumerable<IComplexPulse> GetInAmpRange(this IEnumerable<IComplexPulse> pulses, double amp,
            double percent)
        {
            double tolerance = Math.Abs(amp * percent);
            double pulseAmp = 0.0;
            foreach (IComplexPulse pulse in pulses)
            {
                pulseAmp = Math.Abs(pulse.AmpVolts());
                if (pulseAmp > amp - tolerance && pulseAmp < amp + tolerance)
                    yield return pulse;
            }
        }

        /// <summary>
        /// Uses the first pulse's owner for the whole sequence. Returns null when the sequence is
        /// empty.
        /// </summary>
        internal static IPdChannel<IComplexPulse> GetOwner(this IEnumerable<IComplexPulse> pulses)
        {
            if (!pulses.Any())
            {
                return null;
            }

            return pulses.First().Owner;
        }

        /// <summary>
        /// Non-HF: ampSum × 1e6 / MeasureLength. HF: ampSum × Sens × RatedVoltage × 0.001 / √3 /
        /// MeasureLength. A zero MeasureLength gives infinity or NaN, which is reported as 0.
        /// </summary>
        internal static double GetPdi(this IPdChannel<IComplexPulse> owner, double ampSum)
        {
            double pdi = ampSum * (!owner.IsHF
                ? 1000000.0 / owner.MeasureLength
                : (double) owner.Sens * owner.RatedVoltage * 0.001 / SQRT3 / owner.MeasureLength);
            if (double.IsNaN(pdi) || double.IsInfinity(pdi))
            {
                return 0.0;
            }

            return pdi;
        }

        /// <summary>
        /// Same formula as the channel overload, using the matrix's IsHf and MeasurementLenght.
        /// </summary>
        internal static double GetPdi(this IPdMatrix owner, double ampSum)
        {
            double pdi = ampSum * (!owner.IsHf
                ? 1000000.0 / owner.MeasurementLenght
                : (double) owner.Sens * owner.RatedVoltage * 0.001 / SQRT3 / owner.MeasurementLenght);
            if (double.IsNaN(pdi) || double.IsInfinity(pdi))
            {
                return 0.0;
            }

            return pdi;
        }

        /// <summary>
        /// Splits the phase range into equal slices. When From ≥ To the range wraps through 360.
        /// For example, 300→60 with 4 slices gives steps of 30: 300–330, 330–0, 0–30, 30–60. From
        /// equal to To covers the full circle.
        /// </summary>
        internal static PowerCenter[] GetPowerCenter(this IEnumerable<IComplexPulse> pulses, PdRange range,
            int subrangeCount)
        {
            PowerCenter[] powerCenterArray = new PowerCenter[subrangeCount];
            int index;
            if (range.From < range.To)
            {
                double step = (range.To - range.From) / subrangeCount;
                for (index = 0; index < subrangeCount; ++index)
                    powerCenterArray[index] = pulses.GetPowerCenter(range.From + step * index,
                        range.From + step * (index + 1));
            }
            else
            {
                double step = (360.0 - range.From + range.To) / subrangeCount;
                for (index = 0; index < subrangeCount; ++index)
                    powerCenterArray[index] = pulses.GetPowerCenter(
                        (range.From + step * index) % 360.0,
                        (range.From + step * (index + 1)) % 360.0);
            }

            return powerCenterArray;
        }

        /// <summary>
        /// Both bounds are exclusive, so a pulse exactly on a bound is left out. Total power is
        /// computed first. Amplitude and phase centres are then found where cumulative power
        /// crosses half of it. powerInRange is the power of pulses within ±15% of the amplitude
        /// centre.
        /// </summary>
        internal static PowerCenter GetPowerCenter(this IEnumerable<IComplexPulse> pulses, double from, double to)
        {
            double actualAmp = 0.0;
            double actualPhase = 0.0;
            double phase = 0.0;
            double amp = 0.0;
            double powerInRange = 0.0;
            double power = 0.0;
            // from > to marks a slice that crosses 0/360, such as 330→0.
            if (from > to)
            {
                // Head part: phases in (0, to). A phase of exactly 0 is not counted.
                IComplexPulse[] head = pulses.Where(p =>
                {
                    if (p.Phase > 0.0)
                        return p.Phase < to;
                    return false;
                }).ToArray();
                // Tail part: phases in (from, 360).
                IComplexPulse[] tail = pulses.Where(p =>
                {
                    if (p.Phase > from)
                        return p.Phase < 360.0;
                    return false;
                }).ToArray();
                if (head.Length != 0 || tail.Length != 0)
                {
                    power = head.Power() + tail.Power();
                    amp = tail.OrderBy(i => i.AmpAbs())
                        .Concat(head.OrderBy(i => i.AmpAbs())).GetCenter(power / 2.0,
                            CelterType.Amp, out actualAmp);
                    // Putting the tail before the head keeps phases in order through the 360→0
                    // turn, so the crossing search sees them in sequence.
                    phase = tail.OrderBy(i => i.Phase)
                        .Concat(head.OrderBy(i => i.Phase))
                        .GetCenter(power / 2.0, CelterType.Phase, out actualPhase);
                    // The ±15% amplitude window is applied to each part separately and the two
                    // powers are added.
                    powerInRange = head.GetInAmpRange(amp, 0.15).Power() + tail.GetInAmpRange(amp, 0.15).Power();
                }
            }
            else
            {
                IComplexPulse[] array = pulses.Where(p =>
                {
                    if (p.Phase > from)
                        return p.Phase < to;
                    return false;
                }).ToArray();
                if (array.Length != 0)
                {
                    power = array.Power();
                    amp = array.OrderBy(i => i.AmpAbs()).GetCenter(power / 2.0, CelterType.Amp, out actualAmp);
                    phase = array.OrderBy(i => i.Phase).GetCenter(power / 2.0, CelterType.Phase, out actualPhase);
                    powerInRange = array.GetInAmpRange(amp, 0.15).Power();
                }
            }

            // On HF the amplitude centre is multiplied by the channel Sens. actualAmp stays the
            // raw ActualAmplitude of the crossing pulse.
            return new PowerCenter(pulses.IsHF() ? (amp * pulses.GetSens()) : amp, phase, from, to, powerInRange, power,
                actualAmp);
        }

        /// <summary>
        /// Passes the range ends unchanged, so From &gt; To takes the wrap path.
        /// </summary>
        internal static PowerCenter GetPowerCenter(this IEnumerable<IComplexPulse> pulses, PdRange range)
        {
            return pulses.GetPowerCenter(range.From, range.To);
        }

        /// <summary>
        /// Sorts ascending, by magnitude when absAmp is set, and returns the len-th largest value
        /// with its sign kept. With 1 s at 50 Hz, len = round(50 × 0.2) = 10, so 100 values return
        /// array[90]. The fallback is -75 for UHF and 0 otherwise.
        /// </summary>
        public static double GetQ02(this IEnumerable<float> data, TimeSpan lenght, bool absAmp, double freq,
            bool isUhf)
        {
            double period = 1.0 / freq;
            if (lenght.TotalSeconds > 0.0)
            {
                float[] array = data.OrderBy(i =>
                    {
                        if (!absAmp)
                            return i;
                        return Math.Abs(i);
                    })
                    .ToArray();
                if (array.Length != 0)
                {
                    // Math.Round rounds midpoints to even, so 2.5 gives 2. A freq of 0 makes the
                    // period infinite and len 0, which QF raises to 1, giving the maximum.
                    int len = (int) Math.Round(lenght.TotalSeconds / period * 0.2, 0);
                    if (QF(ref len, array.Length))
                        return isUhf ? -75.0 : 0.0;
                    return array[array.Length - len];
                }
            }

            return isUhf ? -75.0 : 0.0;
        }

        /// <summary>
        /// Double overload of the same ranking rule.
        /// </summary>
        public static double GetQ02(this IEnumerable<double> data, TimeSpan lenght, bool absAmp, double freq,
            bool isUhf)
        {
            double period = 1.0 / freq;
            if (lenght.TotalSeconds > 0.0)
            {
                double[] array = data.OrderBy(i =>
                    {
                        if (!absAmp)
                            return i;
                        return Math.Abs(i);
                    })
                    .ToArray();
                if (array.Length != 0)
                {
                    int len = (int) Math.Round(lenght.TotalSeconds / period * 0.2, 0);
                    if (QF(ref len, array.Length))
                        return isUhf ? -75.0 : 0.0;
                    return array[array.Length - len];
                }
            }

            return isUhf ? -75.0 : 0.0;
        }

        /// <summary>
        /// Only pulses whose first owner is a PdChannel&lt;IComplexPulse&gt; are ranked; any other
        /// input returns 0. The Window-mode result is divided by 1000. Otherwise HF ranks and
        /// returns magnitudes, while non-HF ranks signed values. The empty-rank fallback is -75 for
        /// non-HF and 0 for HF.
        /// </summary>
        public static double GetQ02(this IEnumerable<IComplexPulse> data)
        {
            IComplexPulse complexPulse = data.FirstOrDefault();
            if (complexPulse != null && complexPulse.Owner is PdChannel<IComplexPulse> owner)
            {
                if (((IPdDevice) owner.Owner).Attributes.CalculationMode ==
                    PdDeviceAttributes.PDCalculationMode.Window)
                {
                    return AmpWindowCalculator.CalculateQ02WindowMv(
                               owner.MeasureLength / ((IPdDevice) owner.Owner).Period * 0.2, data) /
                           1000.0;
                }

                IComplexPulse[] array = (owner.IsHF
                        ? data.OrderBy(i =>
                            Math.Abs(i.ActualAmplitude))
                        : data.OrderBy(i =>
                            i.ActualAmplitude))
                    .ToArray();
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

        /// <summary>
        /// Each item's row Y is mapped linearly from [0, My-1] onto [MinAmp, MaxAmp]. With My = 10
        /// and the range -80..-20, Y = 9 gives -20. Items are walked in the mode's order, adding
        /// Count until the total reaches MeasurementLenght × Freq × 0.2, and that item's value is
        /// returned. If the total is never reached, the result is 0 for HF and -75 otherwise.
        /// </summary>
        public static double GetQ02(this IPdMatrix matrix, Q02CalculationMode mode)
        {
            int target = (int) Math.Round(matrix.MeasurementLenght / (1.0 / matrix.Freq) * 0.2, 0);
            int count = 0;
            switch (mode)
            {
                case Q02CalculationMode.BothUhf:
                    foreach (var item in matrix.Items.Select(i => new WeightedValue<double, int>(Scale(i.Y, 0.0, matrix.My - 1, matrix.MinAmp, matrix.MaxAmp), i.Count)).OrderByDescending(p => p.Value))
                    {
                        count += item.Weight;
                        if (count >= target)
                            return item.Value;
                    }

                    break;

                case Q02CalculationMode.BothHF:
                    foreach (var item in matrix.Items.Select(i => new WeightedValue<double, int>(Math.Abs(Scale(i.Y, 0.0, matrix.My - 1, matrix.MinAmp, matrix.MaxAmp)), i.Count)).OrderByDescending(p => p.Value))
                    {
                        count += item.Weight;
                        if (count >= target)
                            return item.Value;
                    }

                    break;

                case Q02CalculationMode.NegativeAbs:
                    // Only negative values count here, walked from the most negative upward.
                    foreach (var item in matrix.Items.Select(i => new WeightedValue<double, int>(Scale(i.Y, 0.0, matrix.My - 1, matrix.MinAmp, matrix.MaxAmp), i.Count)).Where(i => i.Value < 0.0).OrderBy(p => p.Value))
                    {
                        count += item.Weight;
                        if (count >= target)
                            return item.Value;
                    }

                    break;

                case Q02CalculationMode.PositiveAbs:
                    // Only positive values count here, walked from the largest downward.
                    foreach (var item in matrix.Items.Select(i => new WeightedValue<double, int>(Scale(i.Y, 0.0, matrix.My - 1, matrix.MinAmp, matrix.MaxAmp), i.Count)).Where(i => i.Value > 0.0).OrderByDescending(p => p.Value))
                    {
                        count += item.Weight;
                        if (count >= target)
                            return item.Value;
                    }

                    break;
            }

            if (matrix.IsHf)
                return 0.0;
            return -75.0;
        }

        /// <summary>
        /// Returns true when no rank can be taken: a negative count, empty data, or a count larger
        /// than the data. A count of 0 becomes 1, so the maximum is used. With c = 3 and len = 10,
        /// callers read index 7.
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

        /// <summary>
        /// In Window mode the result's sign follows the first pulse: positive when its amplitude is
        /// above 0, negated otherwise. Otherwise the caller chooses magnitude or signed ranking.
        /// The signed ActualAmplitude is returned, with 0 as the fallback.
        /// </summary>
        public static double GetQ02Signed(this IEnumerable<IComplexPulse> data, bool absAmp)
        {
            IComplexPulse complexPulse = data.FirstOrDefault();
            if (complexPulse != null && complexPulse.Owner is PdChannel<IComplexPulse> owner)
            {
                if (((IPdDevice) owner.Owner).Attributes.CalculationMode ==
                    PdDeviceAttributes.PDCalculationMode.Window)
                {
                    double q02 = AmpWindowCalculator.CalculateQ02WindowMv(
                                    owner.MeasureLength / ((IPdDevice) owner.Owner).Period * 0.2,
                                    data) / 1000.0;
                    if (complexPulse.ActualAmplitude > 0.0)
                        return q02;
                    return q02 * -1.0;
                }

                IComplexPulse[] array = data
                    .OrderBy(
                        i => !absAmp
                            ? i.ActualAmplitude
                            : Math.Abs(i.ActualAmplitude))
                    .ToArray();
                int len = (int) Math.Round(owner.MeasureLength / ((IPdDevice) owner.Owner).Period * 0.2,
                    0);
                if (QF(ref len, array.Length))
                    return 0.0;
                return array[array.Length - len].ActualAmplitude;
            }

            return 0.0;
        }

        /// <summary>
        /// Decided by the first pulse alone. An empty sequence or a pulse with no owner counts as
        /// HF.
        /// </summary>
        public static bool IsHF(this IEnumerable<IComplexPulse> pulses)
        {
            if (!pulses.Any())
            {
                return true;
            }

            if (pulses.First().Owner == null)
            {
                return true;
            }
        
            return pulses.First().Owner.IsHF;
        }

        /// <summary>
        /// Returns 0 for an empty sequence. Otherwise it uses the Window calculator or GetPdi over
        /// AmpSum.
        /// </summary>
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

        /// <summary>
        /// HF adds Count × |row amplitude|. Non-HF reads the row value as dBm and adds Count ×
        /// watts, so -30 dBm adds Count × 1e-6. The sum then goes through GetPdi.
        /// </summary>
        public static double Power(this IPdMatrix pulses)
        {

            double pSum = 0;
            if (pulses.IsHf)
            {
                foreach (var pulse in pulses.Items)
                {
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

        /// <summary>
        /// Per-pulse power term used by GetCenter. The non-HF dBm→W result is already positive.
        /// </summary>
        public static double PwrAbs(this IComplexPulse pulse)
        {
            if (pulse.Owner.IsHF)
            {
                return Math.Abs(pulse.ActualAmplitude);
            }

            return Math.Abs(Math.Pow(10.0, (pulse.ActualAmplitude - 30.0) / 10.0));
        }

        /// <summary>
        /// Filters in parallel with CanUsePulse. Without AsOrdered, PLINQ does not keep the source
        /// order in the array.
        /// </summary>
        public static IComplexPulse[] UseDedviceFilters(this IEnumerable<IComplexPulse> source)
        {
            return source.AsParallel()
                        .Where(p => p.CanUsePulse())
                .ToArray();
        }

        /// <summary>
        /// Adds PwrAbs along the given order and passes the running sum through the pulse owner's
        /// GetPdi. At the first pulse where this exceeds halfTotal, it returns the mean of this and
        /// the previous pulse's value, or this pulse alone if it is first. Returns 0 if the sum
        /// never crosses halfTotal.
        /// </summary>
        private static double GetCenter(this IEnumerable<IComplexPulse> orderedPulses, double halfTotal,
            CelterType type, out double actual)
        {
            actual = 0.0;
            IComplexPulse previous = null;
            double ampSum = 0.0;
            foreach (IComplexPulse pulse in orderedPulses)
            {
                ampSum += pulse.PwrAbs();
                if (pulse.Owner.GetPdi(ampSum) > halfTotal)
                {
                    switch (type)
                    {
                        case CelterType.Amp:
                            actual = pulse.ActualAmplitude;
                            if (previous == null)
                                return Math.Abs(pulse.AmpVolts());
                            return (Math.Abs(pulse.AmpVolts()) +
                                    Math.Abs(previous.AmpVolts())) / 2.0;
                        case CelterType.Phase:
                            actual = pulse.Phase;
                            if (previous == null)
                                return pulse.Phase;
                            // Circular mean. A previous phase of 350 and a current phase of 10
                            // give (10 + 350 + 360) / 2 % 360 = 0.
                            return ((pulse.Phase + previous.Phase + (previous.Phase > pulse.Phase ? 360.0 : 0.0)) / 2.0) % 360.0;
                        default:
                            return 0.0;
                    }
                }

                previous = pulse;
            }

            return 0.0;
        }

        /// <summary>
        /// Returns the channel Sens only for an HF owner, otherwise 1, so non-HF centres are left
        /// unscaled.
        /// </summary>
        private static double GetSens(this IEnumerable<IComplexPulse> pulses)
        {
            IPdChannel<IComplexPulse> owner = pulses.GetOwner();
            if (owner != null && owner.IsHF)
            {
                return owner.Sens;
            }

            return 1.0;
        }

        /// <summary>
        /// Linear map with clamping. Scale(5, 0, 10, 0, 100) gives 50. When min equals max, 0/0 or
        /// x/0 gives NaN or infinity, and minScale is returned.
        /// </summary>
        private static double Scale(double value, double min, double max, double minScale, double maxScale)
        {
            double scaled = minScale + (value - min) / (max - min) * (maxScale - minScale);
            if (double.IsNaN(scaled) || double.IsInfinity(scaled))
                return minScale;
            if (scaled < minScale)
                return minScale;
            if (scaled > maxScale)
                return maxScale;
            return scaled;
        }
        
    }
}
