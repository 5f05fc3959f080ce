/*
 * Collects the outcome of checking one PDDomain against defect rules. Each RuleDefectResult ties a
 * defect pair and its computed parameters to a defect flag, power, reliability and phase data, and
 * to the rules that passed or missed. Callers add results to Items directly. GotDefectOfType then
 * scans that list, and each result's severity properties combine its own flag with the describing
 * defect's severity.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalvaRel.PdExpert
{
    public sealed class DefectDiagnosticResult
    {
        /// <summary>
        /// Created once and never replaced; Items hands out this same instance, so additions by
        /// callers land here.
        /// </summary>
        private readonly List<RuleDefectResult> _items = new List<RuleDefectResult>();
        public DefectDiagnosticResult(PDDomain group)
        {
            Domain = group;
        }
        #region Public properties
        public PDDomain Domain
        {
            get;
            private set;
        }

        public CommonDomainShift Shift
        {
            get;
            set;
        }

        /// <summary>
        /// True when at least one item has this defect id and IsDefect set; an empty list gives
        /// false.
        /// </summary>
        public bool GotDefectOfType(int defectId)
        {
            return Items.Any(i => ((i.Defect.Id == defectId) && (i.IsDefect)));
        }

        public List<RuleDefectResult> Items
        {
            get { return _items; }
        }

        public class RuleDefectResult
        {
            public RuleDefectResult(PdDefectPair defect, DefectParameters parameters)
            {
                Parameters = parameters;
                Pair = defect;
            }

            public int RulePhaseShift { get; set; }

            public RuleGroup RuleGroup { get; private set; }

            public DefectParameters Parameters { get; private set; }

            private bool _isPhaseUndefined;

            /// <summary>
            /// Merges only when both results refer to the same defect id, keeping the larger power
            /// (3.2 joined with 5.1 gives 5.1); flags, rules and other fields are left untouched,
            /// and mismatched ids change nothing.
            /// </summary>
            public void Join(RuleDefectResult other)
            {
                if (Defect.Id == other.Defect.Id)
                {
                    DefectPower = Math.Max(DefectPower, other.DefectPower);
                }
            }

            public bool IsPhaseUndefined
            {
                get { return _isPhaseUndefined; }
                set { _isPhaseUndefined = value; }
            }

            public int PhaseGroup { get; set; }

            public double RelativePower { get; set; }

            public double ActualAmplitude { get; set; }

            public double DefectPower { get; set; }
            public double DefectReliability { get; set; }
            public PdDefectPair Pair { get; private set; }
            /// <summary>
            /// Resolves to the pair's Description, not its Calculation defect, so ids and severity
            /// checks use the describing defect.
            /// </summary>
            public PdDefect Defect
            {
                get { return Pair == null ? null : Pair.Description; }
            }
            public List<Rule> PassedRules { get; set; } = new List<Rule>();

            public List<Rule> MissedRules { get; set; } = new List<Rule>();

            private bool _isDefect;
            public bool IsDefect
            {
                get { return _isDefect; }
                set { _isDefect = value; }
            }

            /// <summary>
            /// Example: a flagged result whose description has NonDangerous severity is a defect
            /// but not a major one.
            /// </summary>
            public bool IsMajorDefect
            {
                get
                {
                    // Without a defect description any flagged result counts as major; otherwise
                    // only non-NonDangerous severities do.
                    return Defect == null ? _isDefect : _isDefect && Defect.Severity != PdDefectSeverity.NonDangerous;
                }
            }

            /// <summary>
            /// Stricter than IsMajorDefect: only the exact Dangerous severity qualifies, while an
            /// absent description again falls back to the raw flag.
            /// </summary>
            public bool IsDangerousDefect
            {
                get { return Defect == null ? _isDefect : _isDefect && (Defect.Severity == PdDefectSeverity.Dangerous); }
            }
        }
        #endregion
    }
}
