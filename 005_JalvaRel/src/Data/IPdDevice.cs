/*
 * Describes a partial-discharge device recording, independent of pulse type: trigger, phase and
 * period values, matrix settings and matrices, waveform, channel names, attributes, version and
 * frequency tables. The generic IPdDevice<T> adds enumeration of PdChannel<T> and lookup by
 * channel number. This ties device, channels and pulses together.
 */
using System.Collections.Generic;
using JalvaRel.Data.CommonDataModel;

namespace JalvaRel.Data
{
    /// <summary>
    /// Устройство ЧР
    /// </summary>
    public interface IPdDevice
    {
        TransportMatrix TransportMatrixSource { get; }

        MeasurementTriggerType MeasurementTrigger { get; set; }

        MultiTypeAppendix Appendix { get; set; }

        int MaxChannels { get; set; }

        double PhaseShift { get; }

        /// <summary>
        /// A nullable user phase shift that sits beside the read-only PhaseShift.
        /// </summary>
        double? PhaseShiftCustom { get; set; }

        double Period { get; }

        PdMatixSettings MatrixSettings { get; }

        MatrixCollection Matrix { get; }

        double WaveformSamplingPeriod { get; }

        InterdeviceSync SyncType { get; }

        object Tag { get; set; }

        Dictionary<int, string> ChannelNames { get; }

        Waveform Waveform { get; set; }

        PdDeviceAttributes Attributes { get; }

        bool WaveformsLoaded { get; }

        DeviceVersionInfo Version { get; }

        FrequencyTableCollection FrequencyTables { get; }
    }

    public interface IPdDevice<T> : IPdDevice, IEnumerable<PdChannel<T>> where T : IComplexPulse
    {
        PdChannel<T> GetChannel(int number);
    }
}
