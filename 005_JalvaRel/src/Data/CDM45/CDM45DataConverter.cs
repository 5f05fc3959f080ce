using System.Collections.Generic;
using JalvaRel.Data.TDM;

namespace JalvaRel.Data.CDM45
{
    /// <summary>
    /// Device model of a CDM-45 measurement: one channel per Param entry, pulses from every pulse
    /// block (PulsePackReader format). The extra blocks carry nothing this model holds.
    /// </summary>
    public static class CDM45DataConverter
    {
        public static IPdDevice<IComplexPulse> GetPdChannelCollection(this stParameters parameters, List<byte[]> pulseBlocks, List<SignalHandlerDataBlock> otherBlocks)
        {
            var pd = parameters.PDParameters;
            var device = PdDeviceBuilder.Create(pd.Param.Length, pd.Frequency, i => pd[i], (i, channel) =>
            {
                channel.Sens = pd.Param[i].ChannelSensitivity;
                channel.ChannelPhase = (ChannelPhase)pd.Param[i].CHPhase;
            });
            foreach (var block in pulseBlocks)
                PulsePackReader.AddPulses(device, block, pd.Frequency);
            return device;
        }
    }
}
