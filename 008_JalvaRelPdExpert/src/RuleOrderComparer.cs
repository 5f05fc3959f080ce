/*
 * Orders Rule objects by descending Order through one shared instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace JalvaRel.PdExpert
{
    public sealed class RuleOrderComparer : IComparer
    {
        static readonly RuleOrderComparer current = new RuleOrderComparer();

        public static RuleOrderComparer Current
        {
            get { return RuleOrderComparer.current; }
        }

        public int Compare(object x, object y)
        {
            var ruleEx = x as Rule;
            var ruleEy = y as Rule;

            if (ruleEx != null && ruleEy != null)
            {
                // Negated, so a higher Order sorts first.
                return ruleEx.Order.CompareTo(ruleEy.Order) * -1;
            }

            // Any pair that is not two Rule objects reports the first one as smaller.
            return -1;
        }
    }
}
