/*
 * Holds the outcome for one channel and domain: phase, reliability and power figures.
 * DeterminePhaseFromShift rotates the domain's phase by AddedShift, and PhaseName is built from
 * that result. CalculatePdi derives Pdi, TotalPdi and PowerAbs from the domain's pulses or from
 * its matrix; PowerFromGroup has to be set before it runs, because that percentage scales Pdi.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalvaRel.Data;

namespace JalvaRel.PdExpert
{
    public sealed class ResultDescription
    {
        private double _pdi;
        private double _totalPdi;
        private double _powerAbs;
        private double _powerFromGroup;

        public PdExpertSettings SourceSettings { get; internal set; }

        /// <summary>
        /// Applies AddedShift only when this result's channel, cast to uint, is in the given list;
        /// any other channel gets the unshifted domain phase. Domain must be set.
        /// </summary>
        public ChannelPhase DeterminePhaseFromShift(IEnumerable<uint> channelsToShift)
        {
            var phase = Domain.Phase;
            if (channelsToShift.Contains((uint)Channel)) {
                return this.DeterminePhaseFromShift();
            }
            return phase;
        }

        /// <summary>
        /// Shift120 moves A to B, B to C and C to A; Shift240 moves A to C, B to A and C to B. Any
        /// other phase or shift value returns the domain phase unchanged.
        /// </summary>
        public ChannelPhase DeterminePhaseFromShift()
        {
            var phase = Domain.Phase;
            if (AddedShift != CommonDomainShift.None)
            {
                switch (Domain.Phase)
                {
                    case ChannelPhase.A:
                        if (AddedShift == CommonDomainShift.Shift120) {
                            phase = ChannelPhase.B;
                        }
                        else if (AddedShift == CommonDomainShift.Shift240) {
                            phase = ChannelPhase.C;
                        }
                        break;
                    case ChannelPhase.B:
                        if (AddedShift == CommonDomainShift.Shift120) {
                            phase = ChannelPhase.C;
                        }
                        else if (AddedShift == CommonDomainShift.Shift240) {
                            phase = ChannelPhase.A;
                            }
                        break;
                    case ChannelPhase.C:
                        if (AddedShift == CommonDomainShift.Shift120) {
                            phase = ChannelPhase.A;
                        }
                        else if (AddedShift == CommonDomainShift.Shift240) {
                            phase = ChannelPhase.B;
                        }
                        break;
                    default:
                        break;
                }
            }
            return phase;
        }

        public object Tag { get; set; }

        public int CalculatedState
        {
            get;
            set;
        }

        public string PdiUnits
        {
            // Null when no Domain is set; otherwise the unit resource is chosen by whether the
            // domain's owner is HF.
            get { return this.Domain == null ? null : (this.Domain.Owner.IsHF ? Properties.Resources.Units_mWt : Properties.Resources.Units_mkWt) ; }
        }

        public int PhaseGroup { get; set; }

        public double ActualAmplitude { get; set; }

        public double RelativePower { get; set; }

        public bool IsPhaseUndefined { get; set; }

        public DefectParameters Parameters { get; set; }

        public CommonDomainShift AddedShift { get; set; }

        public PDDomain Domain { get; set; }

        public PdDefect Defect { get; set; }

        public PdDefect CalculationDefect { get; set; }
        
        /// <summary>
        /// Does nothing without a Domain. Either way the domain power is capped at the total,
        /// scaled by PowerFromGroup as a percentage, and PowerAbs is its share of the total, capped
        /// at 100. Example: total 200, domain 150 and PowerFromGroup 50 give Pdi 75 and PowerAbs
        /// 37.5. A zero total makes that share 0/0, which is NaN.
        /// </summary>
        public void CalculatePdi(bool useFilters)
        {
            if (Domain != null)
            {
                if (Domain.Matrix == null || Domain.Matrix.ConversionType == MatricConversionType.Pulse)
                {
                    // The pulse branch runs when there is no matrix or the matrix is
                    // pulse-converted; with useFilters the total comes from the owner's filtered
                    // pulses instead of all of them.
                    var pulses = Domain.Owner.AsEnumerable();
                    if (useFilters) {
                        pulses = Domain.Owner.UseDedviceFilters();
                    }
                    this._totalPdi = pulses.Power();
                    double pdi = Domain.Power();

                    if (pdi > _totalPdi) {
                        pdi = _totalPdi;
                    }

                    this._pdi = pdi * (PowerFromGroup / 100.0);

                    this._powerAbs = Math.Min(this._pdi / _totalPdi * 100.0, 100.0);
                }
                else
                {
                    // Otherwise totals come from the matrix, and a missing filtered TotalPower
                    // counts as 0.
                    _totalPdi = Domain.Matrix.TotalPowerUnfiltered.Value;
                    double pdi = Domain.Matrix.TotalPower.HasValue ? Domain.Matrix.TotalPower.Value : 0;

                    if (pdi > _totalPdi) {
                        pdi = _totalPdi;
                    }

                    this._pdi = pdi * (PowerFromGroup / 100.0);

                    this._powerAbs = Math.Min(this._pdi / _totalPdi * 100.0, 100.0);
                }
            }
        }

        public double Pdi
        {
            get { return _pdi; }
            set { this._pdi = value; }
        }

        public double PdiRounded
        {
            get { return this._pdi.SmartRound(); }
        }

        public double TotalPdi
        {
            get { return this._totalPdi; }
            set { this._totalPdi = value; }
        }

        public double PowerAbs
        {
            get { return this._powerAbs; }
            set { this._powerAbs = value; }
        }

        /// <summary>
        /// В процентах.
        /// </summary>
        public double PowerFromGroup
        {
            // Clamps to 0..100, so 130 is stored as 100 and -5 as 0; NaN passes both tests and is
            // stored as is.
            get { return this._powerFromGroup; }
            set {
                if (value > 100.0) {
                    this._powerFromGroup = 100.0;
                }
                else if (value < 0.0) {
                    this._powerFromGroup = 0.0;
                }
                else {
                    this._powerFromGroup = value;
                }
            }
        }

        public double Reliability {
            set;
            get;
        }

        public bool IsFloafingRulePositive { get; set; }

        #region string wrappers

        public int ChannelFromOne
        {
            // Channel is zero-based; this shifts it to one-based.
            get { return Channel + 1; }
        }

        public string PhaseName
        {
            get
            {
                // Any phase other than A or B, including values outside the three, is shown as C.
                switch (DeterminePhaseFromShift())
                {
                    case ChannelPhase.A:
                        return "A";
                    case ChannelPhase.B:
                        return "B";
                    default:
                        return "C";
                }
            }
        }

        public string ReliabilityString
        {
            // Rounded to a whole number with a percent sign, so 87.6 shows as 88%.
            get { return string.Format("{0:0}%", Reliability); }
        }
        #endregion string wrappers

        public int Channel
        {
            get;
            set;
        }

        public string ChannelName
        {
            get;
            set;
        }
    }
}
