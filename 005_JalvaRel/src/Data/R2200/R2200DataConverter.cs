using System.Collections.Generic;
using JalvaRel.Data.TDM;

namespace JalvaRel.Data.R2200
{
    /// <summary>
    /// Device model of an R2200 measurement: one channel per Param entry, pulses from every pulse
    /// block (PulsePackReader format).
    /// </summary>
    public static class R2200DataConverter
    {
        public static IPdDevice<IComplexPulse> GetPdChannelCollection(this stParameters parameters, List<byte[]> pulseBlocks)
        {
            var pd = parameters.PDParameters;
            var enabled = pd.IsEnabled;
            var device = PdDeviceBuilder.Create(pd.Param.Length, pd.Frequency, i => enabled[i], (i, channel) =>
            {
                channel.Sens = pd.Param[i].ChannelSensitivity;
            });
            foreach (var block in pulseBlocks)
                PulsePackReader.AddPulses(device, block, pd.Frequency);
            return device;
        }
    }
}
