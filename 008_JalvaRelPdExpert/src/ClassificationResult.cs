/*
 * Holds one classifier outcome: the chosen class mapping with its score, every class with its own
 * score in AllClasses, and pulse measures that stay NaN until they are set.
 */
using System;
using System.Collections.Generic;

namespace JalvaRel.PdExpert
{
    public class ClassificationResult
    {
        public ClassMapping Mapping { get; set; }
        public double Value { get; set; }

        public override string ToString()
        {
            // Value is rounded to two decimals, so 0.8567 shows as 0.86; a null Mapping leaves the
            // name part empty.
            return String.Format("{0}; {1}", Math.Round(Value, 2), Mapping?.Name);
        }

        public bool IsHf { get; set; }

        public List<ClassificationResult> AllClasses { get; } = new List<ClassificationResult>();

        public double Amplitude { get; set; } = Double.NaN;

        public double PulseCount { get; set; } = Double.NaN;

        public double Duration { get; set; } = Double.NaN;

        public double PPS { get; set; } = Double.NaN;
    }
}
