/*
 * Turns stored CDM-45 records into a partial-discharge device model and recovers acquisition
 * settings from the same binary header. FromDataBlocks picks extra blocks by type and passes them,
 * with this handler, to PulseBlockSignalConverter. GetSignals deserializes the header as
 * stParameters and builds the channel collection from every pulse block. GetPdSetupInfo works from
 * the header alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalvaRel.Data;
using JalvaRel.Data.CDM45;
using netExtensionLib.Std;

namespace JalvaRel.Data.PDSingnalHandlers
{
    public class CDM45SignalHandler : IDeviceSignalHandler<IComplexPulse>, IPdSetupInfoResolver<IComplexPulse>, IDeviceSignalHandlerDataBlock<IComplexPulse>
    {
        public bool SetupNeeded => false;

        public string Type => "CDM-45";

        public IPdDevice<IComplexPulse> GetSignals(byte[] header, List<byte[]> pdPulseBlockData, byte[] setup,
            byte[] sourceData, byte[] matrix, List<SignalHandlerDataBlock> otherBlocks)
        {
            return header.Deserialize<stParameters>().GetPdChannelCollection(pdPulseBlockData, otherBlocks);
        }

        /// <summary>
        /// Возвращает настойки, с которыми производился прием СР (если могут быть извлечены из бинарного представления pdParams)
        /// </summary>
        /// <param name="header"></param>
        /// <param name="setup"></param>
        /// <returns></returns>
        public PdSetupInfo GetPdSetupInfo(byte[] header, byte[] setup)
        {
            // A missing header yields null rather than an empty settings object, and the setup
            // argument is never read.
            if (header == null)
                return null;
            stParameters measInfo = header.Deserialize<stParameters>();
            var enableds = new bool[45];
            for (int i = 0; i < 45; i++)
            {
                enableds[i] = measInfo.PDParameters[i];
            }
            // Raw fields are scaled into units: PDI_t and the second PSpeed entry are divided by
            // 100, and PDI by 10. A stored PDI_t of 250 becomes 2.5, and a PDI of 35 becomes 3.5.
            // The 45-entry ushort array stays all zero.
            PdSetupInfo res =
                new PdSetupInfo(enableds, measInfo.PDParameters.Param.Select(p => p.PDI_t/100.0).ToArray(),
                    measInfo.PDParameters.PSpeed[1]/100.0, new ushort[45],
                    measInfo.PDParameters.Param.Select(p => (double)p.Q02mV).ToArray(),
                    measInfo.PDParameters.Param.Select(p => p.PDI/10.0).ToArray());
            for (int i = 0; i < res.Q02.Length; i++)
            {
                // Q02 is rescaled in place by channel sensitivity per thousand, e.g. Q02mV 40 with
                // sensitivity 500 gives 40 * 500 / 1000 = 20.
                res.Q02[i] = res.Q02[i] *(double)measInfo.PDParameters.Param[i].ChannelSensitivity/1000.0;
            }
            return res;
        }

        private static List<SignalHandlerDataBlock> GetOtherBlocks(IEnumerable<IDataBlock> blocks)
        {
            // Keeps only blocks whose Type is 6, 7, 8, 9 or 11 and copies each one's data with its
            // type tag; any other type is dropped.
            return blocks.Where(b =>
            {
                switch (b.Type)
                {
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 11:
                        return true;
                    default:
                        return false;
                }
            }).Select(b => new SignalHandlerDataBlock(b.GetData(), b.Type)).ToList();
        }

        public IPdDevice<IComplexPulse> FromDataBlocks(IEnumerable<IDataBlock> dataBlocks)
        {
            return PulseBlockSignalConverter.GetSignalsFromBlocks<IComplexPulse>(this, dataBlocks, 3, -1, -1,
                GetOtherBlocks(dataBlocks));
        }
    }
}
