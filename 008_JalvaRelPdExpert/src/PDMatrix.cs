/*
 * Holds a two-dimensional histogram of pulse counts: rows are phase bins (Mx) and columns are
 * amplitude bins (My), with Min, Max and ScaleType telling how a column maps back to an amplitude
 * value. The two static Convert overloads build it either by rebinning a TransferMatrix or by
 * binning a pulse sequence, and ToUnipolar folds a signed-amplitude matrix onto absolute
 * amplitudes. GetParameters turns a defect zone's degree phase range and polarity into bin ranges,
 * then combines GetPower, GetPowerCenter and GetQ02. All three walk phase bins with wraparound
 * past Mx, so a range whose From exceeds To covers the end and then the start of the period.
 * Whole-matrix totals are cached in nullable fields, and Unipolar is created lazily and kept in
 * step through the Shift setter.
 */
using JalvaRel.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalvaRel.PdExpert
{
    public sealed class PDMatrix
    {
        /*******************************************************/
        #region Поля и свойства
        private MatricConversionType _conversionType = MatricConversionType.Matrix;
        /// <summary>
        /// The setter is private, but both Convert overloads and ToUnipolar set the backing field
        /// from object initializers, marking whether the histogram came from a matrix or from
        /// pulses.
        /// </summary>
        public MatricConversionType ConversionType
        {
            get { return this._conversionType; }
            private set { this._conversionType = value; }
        }

        private PDMatrixScaleType _scaleType;
        public PDMatrixScaleType ScaleType
        {
            get { return this._scaleType; }
            set { this._scaleType = value; }
        }

        /// <summary>
        /// Частота, Гц
        /// </summary>
        private double _freq = 50d;
        public double Freq
        {
            get { return this._freq; }
            set { this._freq = value; }
        }

        /// <summary>
        /// Напряжение объекта, кВ
        /// </summary>
        private double _ratedVoltage = 110;
        public double RatedVoltage
        {
            get { return this._ratedVoltage; }
            set { this._ratedVoltage = value; }
        }

        /// <summary>
        /// Длина измерения
        /// </summary>
        private double _measurementLenght = 1.000;
        public double MeasurementLenght
        {
            get { return this._measurementLenght; }
            set { this._measurementLenght = value; }
        }

        /// <summary>
        /// Phase shift in degrees, applied with ShiftPhase. The setter copies it to Unipolar when
        /// that exists, so the folded copy converts zone phases the same way as this matrix.
        /// </summary>
        private double _shift = 0d;
        public double Shift
        {
            get { return this._shift; }
            set
            {
                this._shift = value;
                if (Unipolar != null)
                    Unipolar.Shift = value;
            }
        }

        private double _sens = 1d;
        public double Sens
        {
            get { return this._sens; }
            set { this._sens = value; }
        }

        /// <summary>
        /// Starts at double.MaxValue, and Max at double.MinValue, so the pulse Convert can narrow
        /// them with Math.Min/Math.Max. If no pulse passes the noise filter, both keep these
        /// starting values.
        /// </summary>
        private double _min = double.MaxValue;
        public double Min
        {
            get { return this._min; }
            set { this._min = value; }
        }

        private double _max = double.MinValue;
        public double Max
        {
            get { return this._max; }
            set { this._max = value; }
        }

        /// <summary>
        /// Number of phase bins (first array dimension), fixed at construction.
        /// </summary>
        private readonly int _mx;
        public int Mx { get { return this._mx; } }

        /// <summary>
        /// Number of amplitude bins (second array dimension), fixed at construction.
        /// </summary>
        private readonly int _my;
        public int My { get { return this._my; } }

        /// <summary>
        /// rows - Фаза; columns - Амплитуда
        /// </summary>
        private readonly uint[,] _matrix;
        /// <summary>
        /// rows - Фаза; columns - Амплитуда 
        /// </summary>
        public uint[,] Matrix
        {
            get { return this._matrix; }
        }

        private object _source;
        public object Source { get { return this._source; } }
        #endregion

        /*******************************************************/
        #region Конструкторы
        public PDMatrix(uint[,] matrix)
        {
            // Stores the caller's array reference, not a copy, so later writes through Matrix also
            // change the caller's array.
            this._mx = matrix.GetLength(0);
            this._my = matrix.GetLength(1);
            this._matrix = matrix;
        }

        public PDMatrix(int mx, int my)
        {
            this._mx = mx;
            this._my = my;
            // Every cell starts at zero; the conversion methods fill it by adding counts.
            this._matrix = new uint[this._mx, this._my];
        }

        public PDMatrix(int mx, int my, double min, double max)
            : this(mx, my)
        {
            this._min = min;
            this._max = max;
        }

        public PDMatrix(int mx, int my, double min, double max, PDMatrixScaleType scaleType)
            : this(mx, my, min, max)
        {
            this._scaleType = scaleType;
        }
        #endregion

        /*******************************************************/
        #region Методы
        public static double Scale(double value, double min, double max, double minScale, double maxScale)
        {
            // Linear map of value from [min, max] onto [minScale, maxScale], clamped to that
            // interval. For example, 5 in 0..10 onto 0..360 gives 180. When max equals min the
            // division yields NaN or Infinity, and minScale is returned.
            var result = minScale + (((value - min) / (max - min)) * (maxScale - minScale));
            if (double.IsNaN(result) || double.IsInfinity(result))
                return minScale;

            if (result < minScale)
                return minScale;
            else if (result > maxScale)
                return maxScale;
            else
                return result;
        }

        /// <summary>
        /// Same mapping without clamping, so a result outside [minScale, maxScale] survives.
        /// GetPercentRange relies on this to detect a lower bound below zero. NaN or Infinity still
        /// collapse to minScale.
        /// </summary>
        public static double ScaleNoCheck(double value, double min, double max, double minScale, double maxScale)
        {
            var result = minScale + (((value - min) / (max - min)) * (maxScale - minScale));
            if (double.IsNaN(result) || double.IsInfinity(result))
                return minScale;
            return result;
        }

        private readonly double SQRT3 = Math.Sqrt(3d);
        /// <summary>
        /// Converts a raw amplitude-times-count sum into the reported power. Linear multiplies by
        /// Sens * RatedVoltage * 0.001 / sqrt(3) / MeasurementLenght; for example, Sens 1, 110 kV
        /// and length 1 give a factor of about 0.0635. Log multiplies by 1000000 /
        /// MeasurementLenght.
        /// </summary>
        private double GetPdi(double ampSum)
        {
            if (this.ScaleType == PDMatrixScaleType.Linear)
                return ampSum * (this.Sens * this.RatedVoltage * 0.001 / SQRT3 / this.MeasurementLenght);
            else
                return ampSum * (1000000d / this.MeasurementLenght);
        }

        /// <summary>
        /// Returns the absolute amplitude at which the cumulative pulse count, taken from the
        /// largest amplitudes downward, first reaches a share of the number of periods in the
        /// measurement.
        /// </summary>
        private double GetQ02(PdRange x, PdRange y)
        {
            var percent = 0.2;
            if (this.ScaleType == PDMatrixScaleType.Log)
                percent = 0.01;

            var period = 1 / this.Freq;
            // Threshold count = round(MeasurementLenght * Freq * percent). For example, length 1
            // at 50 Hz gives 50 periods, so 10 pulses for Linear (0.2); length 2 gives 100
            // periods, so 1 pulse for Log (0.01).
            var count = (int)Math.Round(this.MeasurementLenght / period * percent, 0);

            double range;
            // Wrapped phase range: with Mx 360, From 350 and To 10 give range 20, covering bins
            // 350..359 and then 0..9.
            if (x.From > x.To)
                range = this._mx - x.From + x.To;
            else
                range = x.To - x.From;

            var index = (int)x.From;
            var list = new List<Tuple<uint, double>>();
            // fc only counts iterations; index is the real row and is reset to 0 when it reaches
            // Mx.
            for (var fc = (int)x.From; fc < (x.From + range); fc++)
            {
                if (index >= this._mx)
                    index = 0;

                for (var ac = (int)y.From; ac < y.To; ac++)
                {
                    // Only non-empty cells enter the list, as pairs of (count, absolute amplitude
                    // value of the column).
                    if (this._matrix[index, ac] != 0)
                        list.Add(new Tuple<uint, double>(this._matrix[index, ac], Math.Abs(Scale(ac, 0, this._my, this._min, this._max))));
                }

                index++;
            }

            uint Sum = 0;
            // Sorting by amplitude descending and accumulating counts finds the amplitude where
            // the total first reaches the threshold. An empty list gives 0.
            foreach (var item in list.OrderByDescending(a => a.Item2))
            {
                Sum += item.Item1;
                if ((Sum) >= count)
                    return item.Item2;
            }
            return 0d;
        }

        /// <summary>
        /// Splits a phase bin range into subrangeCount equal parts and computes a power center for
        /// each.
        /// </summary>
        private PowerCenter[] GetPowerCenter(PdRange phaseRange, PdRange ampRange, int subrangeCount)
        {
            var results = new PowerCenter[subrangeCount];
            if (phaseRange.From < phaseRange.To)
            {
                var step = (phaseRange.To - phaseRange.From) / subrangeCount;
                for (int i = 0; i < subrangeCount; i++)
                    results[i] = GetPowerCenter(phaseRange.From + (step * i), phaseRange.From + (step * (i + 1)), ampRange);
            }
            else
            {
                // Wrapped or equal bounds: the span is measured around the circle and the ends
                // taken modulo Mx. For example, From 300, To 60, Mx 360 and 4 parts give step 30:
                // 300-330, 330-0, 0-30, 30-60. When From equals To, the span is the whole circle.
                var step = (this.Mx - phaseRange.From + phaseRange.To) / subrangeCount;
                for (int i = 0; i < subrangeCount; i++)
                    results[i] = GetPowerCenter((phaseRange.From + (step * i)) % this.Mx, (phaseRange.From + (step * (i + 1))) % this.Mx, ampRange);
            }
            return results;
        }

        /// <summary>
        /// Builds an amplitude bin window of ±scale around the value of bin amp. For example, Min
        /// 0, Max 100, My 100, amp 50 and scale 0.15 give value 50, diff 7.5, and bins 42.5..57.5.
        /// </summary>
        private PdRange GetPercentRange(double amp, double scale)
        {
            var scaledAmp = Scale(amp, 0d, this._my, this._min, this._max);
            var diff = Math.Abs(scaledAmp) * scale;
            var fromValue = ScaleNoCheck(scaledAmp - diff, this._min, this._max, 0, this._my);
            var toValue = Scale(scaledAmp + diff, this._min, this._max, 0, this._my);

            // If the lower bound falls below zero, it is moved to 0 and the upper bound is raised
            // by the same amount, keeping the window width before clamping.
            if (fromValue < 0d)
            {
                toValue = toValue + Math.Abs(fromValue);
                fromValue = 0;
            }

            CheckValue(ref fromValue, this._my);
            CheckValue(ref toValue, this._my);

            return new PdRange(fromValue, toValue);
        }

        /// <summary>
        /// Clamps value to [0, _my] in place.
        /// </summary>
        private void CheckValue(ref double value, double max)
        {
            if (value < 0d)
            {
                value = 0d;
                return;
            }
            else if (value > this._my)
            {
                value = this._my;
                return;
            }
        }

        /// <summary>
        /// Computes the power center of one phase window. First the total power, then the amplitude
        /// bin and the phase bin where cumulative power first exceeds half of it, then the power in
        /// a ±15% amplitude window around that amplitude bin. Centers are returned as amplitude
        /// value and degrees.
        /// </summary>
        private PowerCenter GetPowerCenter(double from, double to, PdRange ampRange)
        {
            double range;
            if (from > to)
                range = this._mx - from + to;
            else
                range = to - from;

            var pr = new PdRange(from, to);

            double _power = 0, _count = 0;
            // The raw sum goes through GetPdi so it uses the same scaling as tempPwer below, which
            // makes the half-power comparison consistent.
            this.GetPower(pr, ampRange, out _power, out _count);
            _power = this.GetPdi(_power);

            double totalPower = _power;
            var ampCenter = 0d;
            var phasaCenter = 0d;
            double ampSum = 0d, phaseSum = 0d;
            double scaledAmp;
            var halfPowerQ = _power / 2d;
            int j;
            double tempPwer = 0d, _power50 = 0d;
            // With no pulses in the window, both centers stay 0 and _power50 stays 0.
            if (_count > 0)
            {
                // Amplitude-major pass: amplitude bins ascend, and within each, all phase bins of
                // the window are summed. The inner break leaves only the phase loop, so the check
                // after it stops the amplitude loop too.
                for (
                    int ac = (int)ampRange.From;
                    ac < ampRange.To;
                    ac++)
                {
                    j = (int)from;
                    for (
                        int fc = (int)from;
                        fc < (from + range);
                        fc++)
                    {
                        if (j >= this._mx)
                            j = 0;

                        if (this._matrix[j, ac] != 0)
                        {
                            if (this.ScaleType == PDMatrixScaleType.Linear)
                            {
                                scaledAmp = Scale(ac, 0, this._my, this._min, this._max);
                                ampSum += Math.Abs(scaledAmp) * this._matrix[j, ac];
                            }
                            else
                            {
                                scaledAmp = Scale(ac, 0, this._my, this._min, this._max);
                                ampSum += scaledAmp.VoltsToPower() * this._matrix[j, ac];
                            }

                            // Power is recomputed from the running ampSum after every non-empty
                            // cell, so the center is the first cell that pushes the total past
                            // half.
                            tempPwer = this.GetPdi(ampSum);
                            if (tempPwer > halfPowerQ)
                            {
                                ampCenter = ac;
                                break;
                            }
                        }
                        j++;
                    }

                    if (tempPwer >= halfPowerQ)
                        break;
                }

                // Reset so the phase-major pass starts its own cumulative sum.
                ampSum = 0d;
                tempPwer = 0d;

                j = (int)from;
                // Phase-major pass: same accumulation but with phase as the outer loop.
                // phasaCenter records the wrapped row index j, not fc.
                for (
                    int fc = (int)from;
                    fc < (from + range);
                    fc++)
                {
                    if (j >= this._mx)
                        j = 0;

                    for (
                       int ac = (int)ampRange.From;
                       ac < ampRange.To;
                       ac++)
                    {
                        if (this._matrix[j, ac] != 0)
                        {
                            if (this.ScaleType == PDMatrixScaleType.Linear)
                            {
                                scaledAmp = Scale(ac, 0, this._my, this._min, this._max);
                                ampSum += Math.Abs(scaledAmp) * this._matrix[j, ac];
                            }
                            else
                            {
                                scaledAmp = Scale(ac, 0, this._my, this._min, this._max);
                                ampSum += scaledAmp.VoltsToPower() * this._matrix[j, ac];
                            }

                            tempPwer = this.GetPdi(ampSum);
                            if (tempPwer > halfPowerQ)
                            {
                                phasaCenter = j;
                                break;
                            }
                        }
                    }

                    if (tempPwer >= halfPowerQ)
                        break;

                    j++;
                }

                // The ±15% window is taken around the amplitude bin found above, still in bin
                // units, and summed over the same phase window.
                var powerRange = this.GetPercentRange(ampCenter, 0.15d);
                this.GetPower(pr, powerRange, out _power50, out _count);
                _power50 = this.GetPdi(_power50);

                // Converted only after GetPercentRange, which expects ampCenter as a bin index.
                ampCenter = Scale(ampCenter, 0d, this._my, this._min, this._max);
                phasaCenter = Scale(phasaCenter, 0, this._mx, 0d, 360d);
            }
            else
            {
                ampCenter = 0;
                phasaCenter = 0;
            }

            // The shift is applied after converting the bin to degrees.
            if (this._shift != 0)
                phasaCenter = phasaCenter.ShiftPhase(this._shift);

            // Linear amplitude is made absolute and multiplied by Sens; Log amplitude is only made
            // absolute. The last argument is FromVoltsToDbms of the center for Log and the raw
            // center otherwise. The window bounds are also given in degrees.
            return new PowerCenter(
                (this.ScaleType == PDMatrixScaleType.Log) ? Math.Abs(ampCenter) : Math.Abs(ampCenter * this.Sens),
                phasaCenter,
                Scale(from, 0d, this._mx, 0d, 360d), Scale(to, 0d, this._mx, 0d, 360d), _power50, totalPower, (this.ScaleType == PDMatrixScaleType.Log) ? ampCenter.FromVoltsToDbms() : ampCenter);
        }

        /// <summary>
        /// Sums a phase window (with wraparound) and an amplitude bin range [y.From, y.To). count
        /// adds cell counts. power adds |amplitude| * count for Linear or VoltsToPower(amplitude) *
        /// count for Log, and is left raw for callers to pass through GetPdi.
        /// </summary>
        public void GetPower(PdRange x, PdRange y, out double power, out double count)
        {
            power = count = 0d;
            double range;
            if (x.From > x.To)
                range = this._mx - x.From + x.To;
            else
                range = x.To - x.From;

            var protectionAmp = Scale((Min + Max) / 2, Min, Max, 0d, this.My);
            var scaledAmp = 0d;
            uint item;

            var fc = (int)x.From;
            // Range bounds are truncated to int, so fractional bin limits from degree conversion
            // round down.
            var ie = (int)(x.From + range);
            var jc = (int)y.To;
            for (int i = (int)x.From; i < ie; i++)
            {
                // fc is the actual row and wraps to 0 at Mx, while i only counts iterations.
                if (fc >= this._mx)
                    fc = 0;

                for (int j = (int)y.From; j < jc; j++)
                {
                    item = this._matrix[fc, j];
                    if (item != 0)
                    {
                        if (this.ScaleType == PDMatrixScaleType.Linear)
                        {
                            scaledAmp = Scale(j, 0, this._my, this._min, this._max);
                            power += Math.Abs(scaledAmp) * item;
                        }
                        else
                        {
                            scaledAmp = Scale(j, 0, this._my, this._min, this._max);
                            power += scaledAmp.VoltsToPower() * item;
                        }
                        count += item;
                    }
                }

                fc++;
            }
        }

        /// <summary>
        /// Maps a degree range onto phase bins. For example, with Mx 360 and no shift, 90..180
        /// stays 90..180. A non-zero shift is undone first, so zones are given in shifted degrees.
        /// Scale clamps, so 360 maps to Mx.
        /// </summary>
        private PdRange ConvertPhaseRange(PdRange range)
        {
            if (this._shift == 0)
                return new PdRange(
                   Scale(range.From, 0d, 360d, 0d, this.Mx),
                   Scale(range.To, 0d, 360d, 0d, this.Mx));
            else
                return new PdRange(
                    Scale(range.From.ShiftPhase(-this._shift), 0d, 360d, 0d, this.Mx),
                    Scale(range.To.ShiftPhase(-this._shift), 0d, 360d, 0d, this.Mx));
        }

        /// <summary>
        /// Log always uses every amplitude bin. Linear splits at the bin of the midpoint of
        /// Min..Max: with Min -10, Max 10 and My 128, the midpoint 0 is bin 64, so Negative is
        /// 0..64, Positive is 64..128, and Any is 0..128.
        /// </summary>
        private PdRange ConvertAmpRange(Polarity polarity)
        {
            if (this.ScaleType == PDMatrixScaleType.Log)
                return new PdRange(
                    0,
                    this.My);
            else
            {
                switch (polarity)
                {
                    case Polarity.Negative:
                        return new PdRange(
                            0,
                            Scale((Min + Max) / 2, Min, Max, 0d, this.My));
                    case Polarity.Positive:
                        return new PdRange(
                            Scale((Min + Max) / 2, Min, Max, 0d, this.My),
                            this.My);
                    default:
                        return new PdRange(
                            0,
                            this.My);
                }
            }
        }

        /// <summary>
        /// Nullable caches: GetParameters fills total power and count on first use,
        /// Convert(TransferMatrix) sets the unfiltered total, and ToUnipolar copies all three.
        /// </summary>
        private double? _totalPowerUnfiltered;
        public double? TotalPowerUnfiltered
        {
            get { return this._totalPowerUnfiltered; }
            set { this._totalPowerUnfiltered = value; }
        }

        private double? _totalPower;
        public double? TotalPower
        {
            get { return this._totalPower; }
            set { _totalPower = value; }
        }

        private double? _totalCount;
        public double? TotalCount
        {
            get { return this._totalCount; }
        }

        /// <summary>
        /// Count-weighted mean amplitude bin, mapped to Min..Max with My - 1 as the top bin. For
        /// example, 3 pulses in bin 10 and 1 in bin 30 give (30 + 30) / 4 = 15.
        /// </summary>
        public double CalculateAvgAmp()
        {
            double Amax = 0, Acount = 0;
            for (var mx = 0; mx < this._mx; mx++)
                for (var my = 0; my < this._my; my++)
                    if (this._matrix[mx, my] != 0)
                    {
                        Amax += my * (double)this._matrix[mx, my];
                        Acount += this._matrix[mx, my];
                    }

            // On an empty matrix, 0 / 0 gives NaN, which Scale turns into Min. Log then gives -75
            // unless Min is positive.
            Amax = Amax / Acount;
            Amax = Scale(Amax, 0d, this._my - 1, this.Min, this.Max);
            if (this.ScaleType == PDMatrixScaleType.Log)
            {
                if (Amax > 0d)
                    Amax = Amax.FromVoltsToDbms();
                else
                    Amax = -75;
            }
            else
                Amax = Math.Abs(Amax);

            return Amax;
        }

        public double CalculateQ02(bool convertToNc)
        {
            // Uses the whole matrix as both windows. Log results are converted with
            // FromVoltsToDbms, or set to -75 when not positive.
            var Q02 = GetQ02(new PdRange(0, this._mx), new PdRange(0, this._my));
            if (this.ScaleType == PDMatrixScaleType.Log)
            {
                if (Q02 > 0d)
                    Q02 = Q02.FromVoltsToDbms();
                else
                    Q02 = -75;
            }
            else
            {
                // Only the Linear result can be multiplied by Sens, depending on the flag.
                if (convertToNc)
                    Q02 = Math.Abs(Q02) * this.Sens;
                else
                    Q02 = Math.Abs(Q02);
            }

            return Q02;
        }

        /// <summary>
        /// Calls PDProcessor50100 with 0.3 on the best available source, in this order: the
        /// TransferSource's device matrix if it has items, then Source if it is an IPdMatrix,
        /// otherwise the raw histogram with 50. The outputs are filled only when either percentage
        /// is positive.
        /// </summary>
        public bool IsContains10050Component(out double component50, out double component100)
        {
            component50 = 0d;
            component100 = 0d;
            try
            {
                PDProcessor50100.Result result = null;
                if (this.TransferSource?.Source is IPdMatrix pdm && pdm.Items.Count > 0)
                    result = PDProcessor50100.Calculate(pdm, 0.3);
                else if (this.Source is IPdMatrix pdm2)
                    result = PDProcessor50100.Calculate(pdm2, 0.3);
                else
                    result = PDProcessor50100.ProcessMatrix(this.Matrix, 50d, 0.3);

                // A null result counts as no component.
                if (result == null)
                    return false;

                var contains = result.Percent100 > 0d || result.Percent50 > 0d;
                if (contains)
                {
                    component50 = result.Percent50;
                    component100 = result.Percent100;
                }

                return contains;
            }
            catch
            {
                // Any exception reports true while both outputs stay 0.
                return true;
            }
        }

        /// <summary>
        /// Builds the zone's parameters: total power, count, Q02, the overall power center and four
        /// sub-range centers, plus whole-matrix totals.
        /// </summary>
        public DefectParameters.Parameter GetParameters(PdDefectZone zone)
        {
            var result = new DefectParameters.Parameter(zone.Id);

            double tmpPower, tmpCount;
            PdRange phaseRange, ampRange;
            // A Linear matrix spanning both signs with an Any-polarity zone is evaluated on the
            // folded unipolar copy, so positive and negative pulses of equal size share amplitude
            // bins.
            if ((this.ScaleType == PDMatrixScaleType.Linear)
                && (zone.Polarity == Polarity.Any)
                && (this.Min < 0d) && (this.Max > 0d))
            {
                // The unipolar copy is built once and reused on later calls.
                if (this.Unipolar == null)
                    this.Unipolar = ToUnipolar(this);

                phaseRange = this.Unipolar.ConvertPhaseRange(zone.PhaseRange);
                ampRange = this.Unipolar.ConvertAmpRange(zone.Polarity);

                this.Unipolar.GetPower(phaseRange, ampRange, out tmpPower, out tmpCount);

                result.PowerCenters = this.Unipolar.GetPowerCenter(phaseRange, ampRange, 4);
                result.PowerCenter = this.Unipolar.GetPowerCenter(phaseRange.From, phaseRange.To, ampRange);
                result.Power = this.Unipolar.GetPdi(tmpPower);
                result.Count = tmpCount;
                result.Q02 = this.Unipolar.GetQ02(phaseRange, ampRange);
            }
            else
            {
                phaseRange = this.ConvertPhaseRange(zone.PhaseRange);
                ampRange = this.ConvertAmpRange(zone.Polarity);

                this.GetPower(phaseRange, ampRange, out tmpPower, out tmpCount);

                result.PowerCenters = this.GetPowerCenter(phaseRange, ampRange, 4);
                result.PowerCenter = this.GetPowerCenter(phaseRange.From, phaseRange.To, ampRange);
                result.Power = this.GetPdi(tmpPower);
                result.Count = tmpCount;
                result.Q02 = this.GetQ02(phaseRange, ampRange);
            }

            // Q02 is post-processed here for both branches: Log gives dBms or -75, and Linear
            // gives |Q02| * Sens.
            if (this.ScaleType == PDMatrixScaleType.Log)
            {
                if (result.Q02 > 0d)
                    result.Q02 = result.Q02.FromVoltsToDbms();
                else
                    result.Q02 = -75;
            }
            else
                result.Q02 = Math.Abs(result.Q02) * this.Sens;

            // The totals are computed once, over the whole of this matrix (not Unipolar), by
            // reusing the local range variables, and then cached for later zones.
            if (!this._totalCount.HasValue || !this._totalPower.HasValue)
            {
                phaseRange.From = 0d; phaseRange.To = this._mx;
                ampRange.From = 0d; ampRange.To = this._my;
                this.GetPower(phaseRange, ampRange, out tmpPower, out tmpCount);
                this._totalCount = tmpCount;
                this._totalPower = this.GetPdi(tmpPower);
            }

            // If no unfiltered total was given, it defaults to the first cached total power.
            if (!this._totalPowerUnfiltered.HasValue)
                this._totalPowerUnfiltered = this._totalPower.Value;

            result.TotalCount = this._totalCount.Value;
            result.TotalPower = this._totalPower.Value;

            return result;
        }

        /// <summary>
        /// Rebuilds a device matrix from a TransferMatrix. Metadata is copied from its Source, with
        /// fixed channel phase A, zero channel shift and Reconstructed set. Amplitude limits come
        /// from the TransferMatrix. Each positive cell becomes one item with phase bin X, amplitude
        /// bin Y and its count.
        /// </summary>
        public IPdMatrix CloneSource(TransferMatrix source, double? power)
        {
            var mx = source.Matrix.GetLength(0);
            var my = source.Matrix.GetLength(1);

            var result = new DevicePdMatrix(source.Source?.Owner)
            {
                RearrangePrpdAtDisplay = source.Source.RearrangePrpdAtDisplay,
                Reconstructed = true,
                ChannelPhase = ChannelPhase.A,
                ChannelPhaseUser = ChannelPhase.A,
                MeasurementType = source.Source.MeasurementType,
                AdditionalShift = null,
                Amplitude = source.Source.Amplitude,
                Freq = source.Source.Freq,
                Channel = source.Source.Channel,
                ChannelShift = 0d,
                Energy = source.Source.Energy,
                IsEnabled = source.Source.IsEnabled,
                IsHf = source.Source.IsHf,
                MaxAmp = source.Max,
                MinAmp = source.Min,
                MeasurementLenght = source.Source.MeasurementLenght,
                Mx = mx,
                My = this.My,
                PDI = source.Source.PDI,
                Q02mV = source.Source.Q02mV,
                RatedVoltage = source.Source.RatedVoltage,
                Sens = source.Source.Sens,
                Usage = source.Source.Usage,
            };
            // A supplied power replaces the Energy copied from the source.
            if (power.HasValue)
                result.Energy = power.Value;

            for (int mcx = 0; mcx < mx; mcx++)
                for (int mcy = 0; mcy < my; mcy++)
                    if (source.Matrix[mcx, mcy] > 0)
                        result.Items.Add(new DevicePdMatrixItem()
                        {
                            Count = (int)source.Matrix[mcx, mcy],
                            X = mcx,
                            Y = mcy
                        });

            result.MeasurementType = source.Source.MeasurementType;

            return result;
        }

        /// <summary>
        /// The TransferMatrix the histogram was built from, set only by Convert(TransferMatrix).
        /// IsContains10050Component reads it first.
        /// </summary>
        public TransferMatrix TransferSource { get; private set; }
        /// <summary>
        /// source - для совсместимости с главной матрицей прибора, получение результатов ЧРИ
        /// </summary>
        public static PDMatrix Convert(TransferMatrix matrix, double? totalPowerUnfiltered)
        {
            // Rebins a TransferMatrix into a histogram of the same size. IsHf selects Linear, and
            // otherwise Log with Min, Max and each cell's amplitude passed through FromDbmsVolts.
            // Because cmx = mx, each phase index maps back to itself (cx 5 → degrees → 5), and for
            // Linear the amplitude index does too.
            var mx = matrix.Matrix.GetLength(0); //Фаза
            var my = matrix.Matrix.GetLength(1); //Амплитуда
            var cmx = mx;
            var cmy = my;
            var result = new PDMatrix(cmx, cmy)
            {
                TransferSource = matrix,
                _source = matrix.Source,
                _conversionType = MatricConversionType.Matrix,
                ScaleType = matrix.IsHf ? PDMatrixScaleType.Linear : PDMatrixScaleType.Log,
                MeasurementLenght = matrix.Source.MeasurementLenght,
                Freq = matrix.Source.Freq,
                RatedVoltage = matrix.Source.RatedVoltage
            };
            // A zero rated voltage falls back to 110.
            if (result.RatedVoltage == 0d)
                result.RatedVoltage = 110d;
            result.Sens = matrix.Source.Sens;
            if (matrix.IsHf)
            {
                result.Max = matrix.Max;
                result.Min = matrix.Min;
            }
            else
            {
                result.Max = matrix.Max.FromDbmsVolts();
                result.Min = matrix.Min.FromDbmsVolts();
            }

            int xn, yn;
            double phase, amp;

            for (var cx = 0; cx < mx; cx++)
                for (var cy = 0; cy < my; cy++)
                    if (matrix.Matrix[cx, cy] != 0)
                    {
                        //Переводим позицию по фазе в нужную гистограмму с точностью округления
                        phase = Scale(cx, 0, mx - 1, 0d, 360d);
                        //Переводим позицию по амплитуде в нужную гистограмму с точностью округления
                        amp = Scale(cy, 0, my - 1, matrix.Min, matrix.Max);
                        if (result.ScaleType == PDMatrixScaleType.Log)
                            amp = amp.FromDbmsVolts();
                        // Rounding, not truncation, is used here, so values that land between bins
                        // after conversion go to the nearest one.
                        yn = (int)(Math.Round(Scale(amp, result.Min, result.Max, 0, cmy - 1)));
                        xn = (int)(Math.Round(Scale(phase, 0, 360, 0, cmx - 1)));
                        result.Matrix[xn, yn] += matrix.Matrix[cx, cy];
                    }

            // The total power over the whole new histogram becomes the unfiltered total unless a
            // value is passed in, and becomes the Energy of the cloned source.
            result.GetPower(new PdRange(0, result._mx), new PdRange(0, result._my), out double power, out double count);
            power = result.GetPdi(power);
            if (totalPowerUnfiltered.HasValue)
                result._totalPowerUnfiltered = totalPowerUnfiltered;
            else
                result._totalPowerUnfiltered = power;

            // Source is replaced by the rebuilt device matrix, while TransferSource keeps the
            // original.
            result._source = result.CloneSource(matrix, power);

            return result;
        }

        public PDMatrix Unipolar { get; private set; }

        /// <summary>
        /// Folds amplitudes onto their absolute value. The new range is 0..max(|Max|, |Min|) with
        /// the same bin counts, and settings, shift and cached totals are copied. For example, Min
        /// -10, Max 10 and My 128 send both bin 0 and bin 127 to bin 127.
        /// </summary>
        public static PDMatrix ToUnipolar(PDMatrix source)
        {
            var result = new PDMatrix(source.Mx, source.My, 0, Math.Max(Math.Abs(source.Max), Math.Abs(source.Min)))
            {
                _sens = source._sens,
                _conversionType = source._conversionType,
                _scaleType = source._scaleType,
                _measurementLenght = source.MeasurementLenght,
                _freq = source.Freq,
                _ratedVoltage = source.RatedVoltage,
                _totalPowerUnfiltered = source._totalPowerUnfiltered,
                _totalPower = source._totalPower,
                _totalCount = source._totalCount,
                _shift = source.Shift
            };

            int yn;
            for (var mx = 0; mx < source.Mx; mx++)
                for (var my = 0; my < source.My; my++)
                    if (source.Matrix[mx, my] != 0)
                    {
                        // Truncated with (int), unlike the rounding in Convert(TransferMatrix).
                        yn = (int)Scale(Math.Abs(Scale(my, 0, source.My - 1, source.Min, source.Max)), result.Min, result.Max, 0, result.My - 1);
                        result.Matrix[mx, yn] += source.Matrix[mx, my];
                    }

            return result;
        }

        /// <summary>
        /// Lazily yields the pulses whose phase/amplitude cell is non-zero. Because this is an
        /// iterator, the matrix is read when the result is enumerated, not when the method is
        /// called. Scale clamps, so out-of-range pulses test the edge bins.
        /// </summary>
        public IEnumerable<IComplexPulse> UseAsMask(IEnumerable<IComplexPulse> pulses)
        {
            int x, y;
            if (this._scaleType == PDMatrixScaleType.Log)
                foreach (var pulse in pulses)
                {
                    x = (int)Scale(pulse.Phase, 0d, 360d, 0d, this._mx - 1);
                    y = (int)Scale(pulse.ActualAmplitude.FromDbmsVolts(), this._min, this._max, 0, this._my - 1);
                    if (this._matrix[x, y] > 0)
                        yield return pulse;
                }
            else
                foreach (var pulse in pulses)
                {
                    x = (int)Scale(pulse.Phase, 0d, 360d, 0d, this._mx - 1);
                    y = (int)Scale(pulse.ActualAmplitude, this._min, this._max, 0, this._my - 1);
                    if (this._matrix[x, y] > 0)
                        yield return pulse;
                }
        }

        /// <summary>
        /// Bins pulses into an mx by my histogram (360 by 128 by default). With no pulses, only the
        /// conversion type and source are set. Otherwise scale type, length, frequency, rated
        /// voltage and sensitivity come from the first pulse's Owner.
        /// </summary>
        public static PDMatrix Convert(IEnumerable<IComplexPulse> pulses, int mx = 360, int my = 128)
        {
            var result = new PDMatrix(mx, my)
            {
                _conversionType = MatricConversionType.Pulse,
                _source = pulses
            };

            var firstPulse = pulses.FirstOrDefault();
            if (firstPulse == null)
                return result;

            var noise = firstPulse.Owner.NoiseLevelUser;
            result.ScaleType = (firstPulse.Owner.IsHF) ? PDMatrixScaleType.Linear : PDMatrixScaleType.Log;
            result.MeasurementLenght = firstPulse.Owner.MeasureLength;
            // Frequency is the inverse of the owning device's Period.
            result.Freq = 1d / (firstPulse.Owner.Owner as IPdDevice).Period;
            result.RatedVoltage = firstPulse.Owner.RatedVoltage;
            result.Sens = firstPulse.Owner.Sens;
            var temp = new List<Tuple<double, double>>();

            int x, y;
            // Pulses below the noise level are dropped when one is set: Linear compares
            // |amplitude|, Log compares the raw amplitude before FromDbmsVolts. Min and Max are
            // then narrowed to the kept values.
            if (result.ScaleType == PDMatrixScaleType.Linear)
            {
                foreach (var item in pulses)
                    if ((noise.HasValue == false) || (Math.Abs(item.ActualAmplitude) >= noise))//Обрезаем по шумам/уровню
                    {
                        temp.Add(new Tuple<double, double>(item.Phase, item.ActualAmplitude));
                        result.Max = Math.Max(result.Max, item.ActualAmplitude);
                        result.Min = Math.Min(result.Min, item.ActualAmplitude);
                    }
            }
            else
            {
                var db = 0d;
                foreach (var item in pulses)
                    if ((noise.HasValue == false) || (item.ActualAmplitude >= noise))//Обрезаем по шумам/уровню
                    {
                        db = item.ActualAmplitude.FromDbmsVolts();
                        temp.Add(new Tuple<double, double>(item.Phase, db));
                        result.Max = Math.Max(result.Max, db);
                        result.Min = Math.Min(result.Min, db);
                    }
            }

            // The top value maps to the last index. Truncation puts, for example, amplitude 50
            // with Min 0, Max 100 and my 128 at 63.5 → bin 63, and each pulse adds 1.
            var mxx = mx - 1;
            var myy = my - 1;
            for (int i = 0; i < temp.Count; i++)
            {
                x = (int)Scale(temp[i].Item1, 0d, 360d, 0d, mxx);
                y = (int)Scale(temp[i].Item2, result.Min, result.Max, 0, myy);
                result.Matrix[x, y] += 1;
            }

            return result;
        }
        #endregion

        // The all-around 8 neighbours
        static readonly int[][] directions = new int[8][]
        {
            new int[] { -1, -1 },
            new int[] { -1, 0 },
            new int[] { -1, 1 },
            new int[] { 0, 1 },
            new int[] { 1, 1 },
            new int[] { 1, 0 },
            new int[] { 1, -1 },
            new int[] { 0, -1 }
        };
    }
}
