/*
 * Describes one RFM signal item: its sample array, polarity, type, trigger kind and timing, and
 * optional average count. The item is bound for life to the RfmData given at construction. Phase
 * and trigger offset start as NaN, so they stay NaN until a value is assigned.
 */
using System;

namespace JalvaRel.Data;

public class RfmDataItem
{
    #region Properties
    public Double Phase { get; set; } = Double.NaN;

    public RfmData Owner { get; }

    public RfmPolarity Polarity { get; set; }

    public RfmType Type { get; set; }

    public double[] Signal { get; set; }

    public int? AverageCount { get; set; }

    public Double TriggerOffsetNS { get; set; } = Double.NaN;

    public DateTime? TriggerTime { get; set; }

    public RfmTriggerType Trigger { get; set; } = RfmTriggerType.Default;
    #endregion


    public RfmDataItem(RfmData owner)
    {
        Owner = owner;
    }

    #region Nested Types

    #region Nested Types

    public enum RfmPolarity : byte
    {
        Positive = 0x00,
        Negative = 0x01,
        Any = 0x02
    }

    public enum RfmType : byte
    {
        PdExpert = 0x06,
        Amplitude = 0x07,
        Manual = 0x08,
        Calibration = 0x09,
        ManualSelection = 255,
        Jump = 0x0B
    }

    #endregion

    #endregion
}
