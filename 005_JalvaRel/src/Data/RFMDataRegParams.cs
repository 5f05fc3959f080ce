/*
 * Holds phase and amplitude ranges for the negative and positive polarities of RFM data. A
 * polarity counts as present only when both its ranges are set and neither is zero.
 */
namespace JalvaRel.Data;

public class RfmDataRegParams
{
    #region Properties

    public Range PhaseRangeNegative { get; set; }
    public Range PhaseRangePositive { get; set; }
    public Range AmpRangeNegative { get; set; }
    public Range AmpRangePositive { get; set; }
    public bool HasNegativeRange => AmpRangeNegative != null && PhaseRangeNegative != null &&
                                    !PhaseRangeNegative.IsZero && !AmpRangeNegative.IsZero;

    public bool HasPositiveRange => AmpRangePositive != null && PhaseRangePositive != null &&
                                    !PhaseRangePositive.IsZero && !AmpRangePositive.IsZero;

    #endregion

    public class Range
    {
        public Range(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; }

        public double Max { get; }

        public override string ToString()
        {
            return ($"{Min} - {Max}");
        }

        /// <summary>
        /// True only when both ends are zero, so a range from 0 to 5 is not zero.
        /// </summary>
        public bool IsZero => Min == 0 && Max == 0;
    }
}
