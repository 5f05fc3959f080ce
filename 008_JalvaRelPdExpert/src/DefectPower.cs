/*
 * Computes a defect-power figure from four rule variables combined in pairs: V0 with V1 under
 * Relation0, V2 with V3 under Relation1, then the two partial results under Relation2. Each
 * variable is resolved against the zone parameters by Rule.GetValue. The variants and relations
 * are settable, so one instance can be configured per defect.
 */
using System.Collections.Generic;

namespace JalvaRel.PdExpert
{
    public sealed class DefectPower
    {
        private Rule.VariableRelation _relation0;
        private Rule.VariableRelation _relation1;
        private Rule.VariableRelation _relation2;

        private VariableVariant _v0 = new VariableVariant();
        private VariableVariant _v1 = new VariableVariant();
        private VariableVariant _v2 = new VariableVariant();
        private VariableVariant _v3 = new VariableVariant();

        public VariableVariant V0
        {
            get { return _v0; }
            set { _v0 = value; }
        }

        public VariableVariant V1
        {
            get { return _v1; }
            set { _v1 = value; }
        }

        public VariableVariant V2
        {
            get { return _v2; }
            set { _v2 = value; }
        }

        public VariableVariant V3
        {
            get { return _v3; }
            set { _v3 = value; }
        }

        public Rule.VariableRelation Relation0
        {
            get { return _relation0; }
            set { _relation0 = value; }
        }

        public Rule.VariableRelation Relation1
        {
            get { return _relation1; }
            set { _relation1 = value; }
        }

        public Rule.VariableRelation Relation2
        {
            get { return _relation2; }
            set { _relation2 = value; }
        }

        /// <summary>
        /// Example with values 10, 4, 6, 2 and relations Substract, Multiply, Add: r0 = 6, r1 = 12,
        /// result 18. All four variables are resolved even when a relation uses only its first
        /// operand.
        /// </summary>
        public double Calculate(IEnumerable<DefectParameters.Parameter> parameters)
        {
            double v0 = Rule.GetValue(parameters, _v0);
            double v1 = Rule.GetValue(parameters, _v1);
            double v2 = Rule.GetValue(parameters, _v2);
            double v3 = Rule.GetValue(parameters, _v3);
            double r0 = GetResulrt(v0, v1, _relation0);
            double r1 = GetResulrt(v2, v3, _relation1);
            return GetResulrt(r0, r1, _relation2);
        }

        /// <summary>
        /// An unrecognized relation returns v0 unchanged, collapsing the pair to its first operand.
        /// Devide and PercentOf use double division, so a zero divisor gives infinity or NaN rather
        /// than an exception. PercentOf example: 3 and 12 give 25.
        /// </summary>
        private static double GetResulrt(double v0, double v1, Rule.VariableRelation relation)
        {
            switch (relation)
            {
                case Rule.VariableRelation.Add:
                    return v0 + v1;
                case Rule.VariableRelation.Substract:
                    return v0 - v1;
                case Rule.VariableRelation.Devide:
                    return v0 / v1;
                case Rule.VariableRelation.Multiply:
                    return v0 * v1;
                case Rule.VariableRelation.PercentOf:
                    return v0 / v1 * 100;
                default:
                    return v0;
            }
        }
    }
}
