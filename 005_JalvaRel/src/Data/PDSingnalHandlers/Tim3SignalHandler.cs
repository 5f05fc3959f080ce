/*
 * Builds TIM3 pulse channels from every pulse block and builds a 16-channel setup summary from the
 * header. Unlike the TDM handler, Q02 is rescaled for every channel regardless of source. The
 * third setup value comes from the header's second PSpeed entry, in hundredths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalvaRel.Data.Tim3.PDParams;

namespace JalvaRel.Data.PDSingnalHandlers
{
    class Tim3SignalHandler : IDeviceSignalHandler<IComplexPulse>, IPdSetupInfoResolver<IComplexPulse>
    {
        public bool SetupNeeded { get { return false; } }

        public string Type { get { return "TIM3"; } }

        public IPdDevice<IComplexPulse> GetSignals(byte[] header, List<byte[]> pdPulseBlockData, byte[] setup, byte[] sourceData, byte[] matrix, List<SignalHandlerDataBlock> otherBlocks)
        {
            return header.Deserialize<stParameters>().GetPdChannelCollection(pdPulseBlockData);
        }

        public PdSetupInfo GetPdSetupInfo(byte[] header, byte[] setup)
        {
            if (header != null)
            {
                var pm = header.Deserialize<stParameters>();

                // The array has a fixed 16 slots, so if IsEnabled is shorter the remaining
                // channels stay disabled.
                bool[] enabled = new bool[16];

                pm.PDParameters.IsEnabled.CopyTo(enabled, 0);

                var result = new PdSetupInfo(enabled,
                    pm.PDParameters.Param.Select(p => p.PDI_t/100.0).ToArray(),
                    pm.PDParameters.PSpeed[1]/100.0,
                    new ushort[16],
                    pm.PDParameters.Param.Select(p => p.Q02mV).ToArray(),
                    pm.PDParameters.Param.Select(p => p.PDI/10.0).ToArray());

                for (int i = 0; i < result.Q02.Length; i++)
                {
                    // Scales by sensitivity in thousandths, so 300 mV at sensitivity 2000 gives
                    // 600. Q02 and Param share a length because Q02 was built from Param.
                    result.Q02[i] = result.Q02[i] * pm.PDParameters.Param[i].ChannelSensitivity / 1000.0;
                }

                return result;
            }
            else
            {
                return PdSetupInfo.GetVoid();
            }
        }
    }
}
