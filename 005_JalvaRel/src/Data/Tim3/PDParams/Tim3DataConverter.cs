using System.Collections.Generic;
using JalvaRel.Data.TDM;

namespace JalvaRel.Data.Tim3.PDParams
{
    /// <summary>
    /// Device model of a TIM3 measurement: one channel per Param entry, pulses from every pulse
    /// block (PulsePackReader format).
    /// </summary>
    public static class Tim3DataConverter
    {
        public static IPdDevice<IComplexPulse> GetPdChannelCollection(this stParameters parameters, List<byte[]> pulseBlocks)
        {
            var pd = parameters.PDParameters;
            var enabled = pd.IsEnabled;
            var device = PdDeviceBuilder.Create(pd.Param.Length, pd.Frequency, i => enabled[i], (i, channel) =>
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
