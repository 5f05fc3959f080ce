using System.Collections.Generic;
using JalvaRel.Data.TDM;

namespace JalvaRel.Data.TDMM4PD
{
    /// <summary>
    /// Device model of a TDMM4PD measurement: one channel per Param entry with the setup's phase
    /// shift, pulses from every pulse block (PulsePackReader format).
    /// </summary>
    public static class TDMM4PDDataConverter
    {
        public static IPdDevice<IComplexPulse> GetPdChannelCollection(this stParameters parameters, List<byte[]> pulseBlocks, stSetup setup)
        {
            var pd = parameters.PDParameters;
            var enabled = pd.IsEnabled;
            var device = PdDeviceBuilder.Create(pd.Param.Length, pd.Frequency, i => enabled[i], (i, channel) =>
            {
                channel.Sens = pd.Param[i].ChannelSensitivity;
                channel.RatedVoltage = pd.Param[i].RatedVoltage;
            });
            device.PhaseShift = setup.PDSetupInfo.PhShift;
            foreach (var block in pulseBlocks)
                PulsePackReader.AddPulses(device, block, pd.Frequency);
            return device;
        }
    }
}
