/*
 * Reads TDMM4PDv2 recordings. Its header and setup blocks deserialize into the stParameters and
 * stSetup types of JalvaRel.Data.TDMM4PDv2, and stParameters is fully qualified to pick that
 * namespace. GetSignals passes the pulse blocks to the parameters' GetPdChannelCollection.
 * GetPdSetupInfo derives per-channel trend, Q02 and energy arrays, and both methods need the setup
 * block.
 */
using System.Collections.Generic;
using System.Linq;
using JalvaRel.Data.TDMM4PDv2;

namespace JalvaRel.Data.PDSingnalHandlers
{
    internal class TDMM4PDSignalHandler : IDeviceSignalHandler<IComplexPulse>, IPdSetupInfoResolver<IComplexPulse>
    {
        public string Type => "TDMM4PDv2";

        public bool SetupNeeded => true;

        public IPdDevice<IComplexPulse> GetSignals(byte[] header, List<byte[]> pdPulseBlockData, byte[] setup, byte[] sourceData, byte[] matrix, List<SignalHandlerDataBlock> otherBlocks)
        {
            // A missing setup gives an empty collection, and the header is not read.
            if (setup != null)
            {
                var parameters = header.Deserialize<JalvaRel.Data.TDMM4PDv2.stParameters>();
                var params2 = setup.Deserialize<stSetup>();
                return parameters.GetPdChannelCollection(pdPulseBlockData, params2);
            }
            return new PdChannelCollection<IComplexPulse>();
        }

        public PdSetupInfo GetPdSetupInfo(byte[] header, byte[] setup)
        {
            if (header != null && setup != null)
            {
                var initial = setup.Deserialize<stSetup>();
                var inf = header.Deserialize<JalvaRel.Data.TDMM4PDv2.stParameters>();
                // The enabled flags fill a 16-slot array. CopyTo throws if the source has more
                // entries than that.
                var enabled = new bool[16];
                inf.PDParameters.IsEnabled.CopyTo(enabled, 0);
                // Values are scaled from stored integers: a PDI_t of 250 gives 2.5, a PSpeed[1] of
                // 1500 gives 15 and a PDI of 37 gives 3.7. pdiJump stays all zeros.
                var pdiTrend = inf.PDParameters.Param.Select(p => p.PDI_t / 100.0).ToArray();
                var msTrend = initial.PDSetupInfo.PSpeed[1] / 100.0;
                var pdiJump = new ushort[15];
                var q02 = inf.PDParameters.Param.Select(p => p.Q02mV).ToArray();
                var energy = inf.PDParameters.Param.Select(p => p.PDI / 10.0).ToArray();
                var setupInfo = new PdSetupInfo(enabled, pdiTrend, msTrend, pdiJump, q02, energy);
                // Q02 is rescaled per channel by sensitivity / 1000, so 40 with a sensitivity of
                // 500 gives 20.
                for (var i = 0; i < setupInfo.Q02.Length; i++)
                {
                    setupInfo.Q02[i] = setupInfo.Q02[i] * inf.PDParameters.Param[i].ChannelSensitivity / 1000;
                }
                return setupInfo;
            }
            // Either block being null yields PdSetupInfo.GetVoid() instead of null.
            return PdSetupInfo.GetVoid();
        }
    }
}
