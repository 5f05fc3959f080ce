/*
 * Decodes TDM-family headers into stParameters and turns them into pulse channel collections and
 * per-channel setup info for six channels. TdmSSignalHandler reuses all of it and differs only in
 * the reported type string. GetSignals and GetPdSetupInfo each deserialize the header afresh,
 * while FromDataBlocks hands this handler to PulseBlockSignalConverter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalvaRel.Data.TDM;

namespace JalvaRel.Data.PDSingnalHandlers
{
    class TdmSignalHandler : IDeviceSignalHandler<IComplexPulse>, IPdSetupInfoResolver<IComplexPulse>, IDeviceSignalHandlerDataBlock<IComplexPulse>
    {
        public bool SetupNeeded { get { return false; } }

        public virtual string Type { get { return "TDMM3F"; } }

        public IPdDevice<IComplexPulse> GetSignals(byte[] header, List<byte[]> pdPulseBlockData, byte[] setup, byte[] sourceData, byte[] matrix, List<SignalHandlerDataBlock> otherBlocks)
        {
            var h = header.Deserialize<stParameters>();

            // A null deserialized header yields a null device. Only the first pulse block is used,
            // and an empty block list passes null instead.
            return h?.GetPdChannelCollection(pdPulseBlockData.FirstOrDefault(), sourceData, matrix);
        }

        public PdSetupInfo GetPdSetupInfo(byte[] header, byte[] setup)
        {
            if (header != null)
            {
                var pm = header.Deserialize<stParameters>();

                // The third argument is fixed at 20 here, whereas the TIM3 handler reads it from
                // the header. The jump arrays are not constructor arguments, so they are set
                // separately.
                var result = new PdSetupInfo(new bool[6], new double[6], 20, new ushort[6], new double[6], new double[6])
                {
                    PDIJump = new double[6],
                    Q02Jump = new double[6]
                };

                for (int i = 0; i < 6; i++)
                {
                    // Channels is a bit mask in which bit i enables channel i, so a value of 5
                    // (binary 101) enables channels 0 and 2. Disabled channels keep all-zero
                    // entries.
                    if ((pm.PDParameters.Channels & (1 << i)) > 0)
                    {
                        result.IsEnabled[i] = true;
  
                        result.PdiTrend[i] = pm.PDParameters.Param[i].PDI_t / 100d;
                        result.PDSource[i] = pm.PDParameters.Param[i].PDSource;
                        result.Q02[i] = pm.PDParameters.Param[i].Q02mV;
                        // SourceAmp keeps the raw Q02mV, while Q02 may be rescaled below.
                        result.SourceAmp[i] = pm.PDParameters.Param[i].Q02mV;

                        result.Energy[i] = Energy(pm.PDParameters.Param[i]);

                        result.PDIJump[i] = pm.PDParameters.Param[i].PDI_j;
                        result.Q02Jump[i] = pm.PDParameters.Param[i].Q02_j;

                        if (pm.PDParameters.Param[i].PDSource != 1)
                        {
                            // For any source other than 1, Q02 is scaled by sensitivity in
                            // thousandths, so 200 mV with sensitivity 500 gives 100.
                            result.Q02[i] = result.Q02[i] * (pm.PDParameters.Param[i].ChannelSensitivity / 1000d);
                        }
                    }
                }

                return result;
            }
            else
            {
                return PdSetupInfo.GetVoid();
            }
        }

        private static double Energy(stChPDParameters p)
        {
            // Source 0 derives energy from PDI in tenths, so PDI 35 gives 3.5. Other sources use
            // the stored Energy value.
            if (p.PDSource == 0)
            {
                return p.PDI / 10d;
            }

            return p.Energy;
        }

        public IPdDevice<IComplexPulse> FromDataBlocks(IEnumerable<IDataBlock> dataBlocks)
        {
            return PulseBlockSignalConverter.GetSignalsFromBlocks(this, dataBlocks, 1, 2, 4);
        }
    }

    class TdmSSignalHandler : TdmSignalHandler
    {
        public override string Type { get { return "TDM-S"; } }
    }
}
