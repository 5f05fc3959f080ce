using System;
using System.Collections.Generic;

namespace JalvaRel.Data.TDM
{
    /// <summary>
    /// One channel of a monitoring record: its settings at reading time and its pulses.
    /// </summary>
    public class MonitorData
    {
        public MonitorData(uint channel)
        {
            Channel = channel;
            InitialChannel = channel;
        }

        public uint Channel { get; set; }

        /// <summary>
        /// The device channel the data was read from, kept when Channel is renumbered.
        /// </summary>
        public uint InitialChannel { get; }

        public DateTime Timestamp { get; set; }

        public MonitorDataDescriptor Parent { get; set; }

        public List<BriefPulse> Pulses { get; } = new List<BriefPulse>();

        /// <summary>
        /// All pulses before filtering, where a reader keeps them; null otherwise.
        /// </summary>
        public List<BriefPulse> PulsesUnfiltered { get; set; }

        /// <summary>
        /// Ready flags of the device's reflectogram windows.
        /// </summary>
        public bool[] TdrReady { get; set; }

        /// <summary>
        /// Positive and negative trigger levels of the channel, in ADC units.
        /// </summary>
        public short TriggerLevelP { get; set; }

        public short TriggerLevelN { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsReady { get; set; }

        public bool IsUHF { get; set; }

        public ushort FilteredPulseCount { get; set; }

        public ushort PulseCount { get; set; }

        public double PDI { get; set; }

        public double ScaleBase { get; set; }

        public double ScaleFactor { get; set; } = 1;

        public double RatedVoltage { get; set; }

        public double Sens { get; set; }

        public ChannelPhase Phase { get; set; }

        public MeasurementType MeasurementType { get; set; }

        /// <summary>
        /// Number of periods the pulses span.
        /// </summary>
        public ushort SinCount { get; set; }

        /// <summary>
        /// Undoes the display phase shift (Parent.PhShift) on a phase in degrees, giving 0..360.
        /// </summary>
        public double RollbackPhase(double phase)
        {
            return ((phase - Parent.PhShift) % 360 + 360) % 360;
        }
    }
}
