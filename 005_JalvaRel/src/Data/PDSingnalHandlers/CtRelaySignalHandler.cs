/*
 * Builds a CT-Relay partial-discharge device from a stParameters header and its pulse blocks, and
 * derives acquisition settings by combining that header with a separate stSetup block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalvaRel.Data.CtRelay;
using netExtensionLib.Std;

namespace JalvaRel.Data.PDSingnalHandlers
{
    class CtRelaySignalHandler : IDeviceSignalHandler<IComplexPulse>, IPdSetupInfoResolver<IComplexPulse>
    {
        public string Type => "CT-Relay";
        public bool SetupNeeded => false;
        public IPdDevice<IComplexPulse> GetSignals(byte[] header, List<byte[]> pdPulseBlockData, byte[] setup,
            byte[] sourceData, byte[] matrix, List<SignalHandlerDataBlock> otherBlocks)
        {
            return header.Deserialize<stParameters>().GetPdChannelCollection(pdPulseBlockData);
        }

        public PdSetupInfo GetPdSetupInfo(byte[] header, byte[] setup)
        {
            // Settings need both the header and the setup here; if either is missing, an empty
            // PdSetupInfo.GetVoid result is returned instead of null.
            if (header == null || setup == null)
                return PdSetupInfo.GetVoid();

            var suInfo = setup.Deserialize<stSetup>();
            var measInfo = header.Deserialize<stParameters>();
            var enableds = new bool[16];
            // The 16-slot flag array is filled from IsEnabled starting at index 0, so IsEnabled
            // must not hold more than 16 entries or CopyTo throws. The speed comes from the setup
            // block; the per-channel values come from the header.
            measInfo.PDParameters.IsEnabled.CopyTo(enableds, 0);
            PdSetupInfo res =
                new PdSetupInfo(enableds, measInfo.PDParameters.Param.Select(p => p.PDI_t / 100.0).ToArray(),
                    suInfo.PDSetupInfo.PSpeed[1] / 100.0, new ushort[3],
                    measInfo.PDParameters.Param.Select(p => (double)p.Q02mV).ToArray(),
                    measInfo.PDParameters.Param.Select(p => p.PDI / 10.0).ToArray());
            for (int i = 0; i < res.Q02.Length; i++)
            {
                res.Q02[i] = res.Q02[i] * (double)measInfo.PDParameters.Param[i].ChannelSensitivity / 1000.0;
            }
            return res;
        }
    }
}
