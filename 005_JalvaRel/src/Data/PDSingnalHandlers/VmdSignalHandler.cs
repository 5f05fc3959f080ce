/*
 * Handles VMD-10 devices by deserializing the header into the DimLoc parameter structure and
 * building channels from the first pulse block plus the source data. It offers no setup-info
 * resolution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalvaRel.Data.DimLoc;

namespace JalvaRel.Data.PDSingnalHandlers
{
    class VmdSignalHandler : IDeviceSignalHandler<IComplexPulse>
    {
        public bool SetupNeeded { get { return false; } }

        public virtual string Type { get { return "VMD-10"; } }

        public IPdDevice<IComplexPulse> GetSignals(byte[] header, List<byte[]> pdPulseBlockData, byte[] setup, byte[] sourceData, byte[] matrix, List<SignalHandlerDataBlock> otherBlocks)
        {
            return header.Deserialize<stParameters>().GetPdChannelCollection(pdPulseBlockData.FirstOrDefault(), sourceData);
        }
    }
}
