/*
 * Pairs the defect used for calculation with the defect used for description. The pair counts as
 * inherited when both are set and their ids differ. PdDefectTags lists the known tag strings, of
 * which only NOREPORT is present.
 */
using System;
using System.Collections.Generic;

namespace JalvaRel.PdExpert
{
    public class PdDefectPair
    {
        public PdDefect Calculation
        {
            get;
            set;
        }
        public PdDefect Description
        {
            get;
            set;
        }
        public bool IsInherited
        {
            get
            {
                // A missing side on either end means not inherited, as do equal ids.
                return Calculation != null && Description != null && !Calculation.Id.Equals(Description.Id);
            }
        }

        public override string ToString()
        {
            // Always shows Description, adding the Calculation defect in parentheses only when the
            // pair is inherited.
            return string.Format("{0}{1}", Description, IsInherited ? string.Format(" (Inherited from: {0})", Calculation) : string.Empty);
        }
    }

    public static class PdDefectTags
    {
		public const string NOREPORT = "NOREPORT";

        public static IEnumerable<string> All
        {
            get
            {
                yield return NOREPORT;
            }
        }
    }
}
