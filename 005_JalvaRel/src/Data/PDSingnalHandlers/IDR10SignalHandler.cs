/*
 * Decodes IDR-10 recordings. GetSignals turns the stParameters header and all pulse blocks into a
 * channel collection, and GetPdSetupInfo reads 15 channels of acquisition settings from the header
 * alone. FromDataBlocks hands the blocks to PulseBlockSignalConverter with no extra blocks.
 */
using System.Collections.Generic;
using System.Linq;
using JalvaRel.Data.IDR;
using netExtensionLib.Std;

namespace JalvaRel.Data.PDSingnalHandlers
{
    class IDR10SignalHandler : IDeviceSignalHandler<IComplexPulse>
    {
        public string Type => "IDR-10";
        public bool SetupNeeded => false;
        public IPdDevice<IComplexPulse> GetSignals(byte[] header, List<byte[]> pdPulseBlockData, byte[] setup,
            byte[] sourceData, byte[] matrix, List<SignalHandlerDataBlock> otherBlocks)
        {
            return header.Deserialize<stParameters>().GetPdChannelCollection(pdPulseBlockData, otherBlocks);
        }

        public PdSetupInfo GetPdSetupInfo(byte[] header, byte[] setup)
        {
            if (header == null)
                return null;
            stParameters measInfo = header.Deserialize<stParameters>();
            // The channel count is fixed at 15 for both the flags and the zeroed ushort array; a
            // null header gives null before this point.
            var enableds = new bool[15];
            for (int i = 0; i < 15; i++)
            {
                enableds[i] = measInfo.PDParameters[i];
            }
            PdSetupInfo res =
                new PdSetupInfo(enableds, measInfo.PDParameters.Param.Select(p => p.PDI_t / 100.0).ToArray(),
                    measInfo.PDParameters.PSpeed[1] / 100.0, new ushort[15],
                    measInfo.PDParameters.Param.Select(p => (double)p.Q02mV).ToArray(),
                    measInfo.PDParameters.Param.Select(p => p.PDI / 10.0).ToArray());
            for (int i = 0; i < res.Q02.Length; i++)
            {
                // Q02 is scaled in place as Q02mV times ChannelSensitivity over 1000, e.g. 60 *
                // 250 / 1000 = 15.
                res.Q02[i] = res.Q02[i] * (double)measInfo.PDParameters.Param[i].ChannelSensitivity / 1000.0;
            }
            return res;
        }

        public IPdDevice<IComplexPulse> FromDataBlocks(IEnumerable<IDataBlock> dataBlocks)
        {
            return PulseBlockSignalConverter.GetSignalsFromBlocks<IComplexPulse>(this, dataBlocks, 3, -1, -1, null);
        }
    }
}
