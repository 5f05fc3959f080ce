/*
 * A view of one partial-discharge channel that enumerates its pulses of type T and belongs to an
 * IPdDevice<T>. Most values come from the device and are read-only. Seven members can be set:
 * Number, SensDefault, ChannelPhaseUser, IsManuallyDisabled, NoiseLevelUser, ActualPulseCount and
 * Audio. These let user choices sit beside the measured values without replacing them.
 */
using System.Collections.Generic;

namespace JalvaRel.Data
{
    /// <summary>
    /// Канал ЧР
    /// </summary>
    public interface IPdChannel<T> : IEnumerable<T> where T : IComplexPulse
    {
        MeasurementTriggerType MeasurementTrigger { get; }

        double StartRead { get; }

        IPdDevice<T> Owner { get; }

        int Number { get; set; }

        bool IsEnabled { get; }

        float Sens { get; }

        float? SensDefault { get; set; }

        double MeasureLength { get; }

        double ScaleFactor { get; }

        double ScaleBase { get; }

        bool IsHF { get; }

        MeasurementType MeasurementType { get; }

        float RatedVoltage { get; }

        ChannelPhase ChannelPhase { get; }

        ChannelPhase ChannelPhaseUser { get; set; }

        bool IsManuallyDisabled { get; set; }

        RfmData Reflectogram { get; }

        bool? PdExpertForce120Shift { get; }

        byte NoiseLevelWindow { get; }

        double? NoiseLevelUser { get; set; }

        AdditionalChannelParameters AdditionalParameters { get; }

        string Class { get; }

        float? ActualPulseCount { get; set; }

        /// <summary>
        /// Holds the audio analysis result, with the fields described in AudioPD.
        /// </summary>
        AudioPD Audio { get; set; }
    }
}
