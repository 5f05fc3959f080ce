/*
 * Rebuilds a DimLoc measurement from its typed data blocks: the type-0 block holds the
 * stParameters header, and its MeasType decides which other blocks are read and how. Most
 * measurement kinds pass the header, the type-1 pulse blocks and, where present, the type-2 block
 * as sourceData to GetSignals, which builds channels from the first pulse block only. Long
 * acoustic records instead become a single AcousticChannel built directly from type-2 samples. Any
 * case lacking its needed blocks, or an unlisted MeasType, returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalvaRel.Data.DimLoc;
using netExtensionLib.Std;

namespace JalvaRel.Data.PDSingnalHandlers
{
    class DimLocSignalHandler : IDeviceSignalHandler<IComplexPulse>, IDeviceSignalHandlerDataBlock<IComplexPulse>
    {
        public bool SetupNeeded => false;

        public virtual string Type => "DIMLOC";

        public IPdDevice<IComplexPulse> FromDataBlocks(IEnumerable<IDataBlock> dataBlocks)
        {
            IDataBlock infBlock = dataBlocks.FirstOrDefault(b => b.Type == 0);
            // Without the type-0 information block nothing can be decoded, so null is returned.
            if (infBlock == null)
                return null;
            byte[] infoBlockData = infBlock.GetData();
            stParameters measInfo = infoBlockData.Deserialize<stParameters>();
            MeasTypes type = (MeasTypes)measInfo.MeasType;
            switch (type)
            {
                case MeasTypes.ACO2_Type:
                    List<byte[]> ac2Blocks =
                        dataBlocks.Where(b => b.Type == 1).Select(b => b.GetData()).ToList();
                    if (ac2Blocks != null && ac2Blocks.Any())
                        return GetSignals(infoBlockData, ac2Blocks, null, null, null, null);
                    break;
                case MeasTypes.ACO_Type:
                    List<byte[]> acBlocks =
                        dataBlocks.Where(b => b.Type == 1).Select(b => b.GetData()).ToList();
                    // Short pulses (PulseLen below 32) use the type-1 blocks; if there are none,
                    // the method returns null without trying the type-2 block.
                    if (acBlocks != null && measInfo.PulseLen < 32)
                    {
                        if (acBlocks.Any())
                            return GetSignals(infoBlockData, acBlocks, null, null, null, null);
                    }
                    else
                    {
                        IDataBlock acBlock = dataBlocks.FirstOrDefault(b => b.Type == 2);
                        if (acBlock != null)
                        {
                            byte[] acData = acBlock.GetData();
                            // The expected sample count is (Pulses - 1) * PulseLen, computed in
                            // long so the product cannot overflow int. For example, Pulses 3 and
                            // PulseLen 64 give 128 points, which need at least 256 bytes.
                            long pointCount = ((long)(int)measInfo.Pulses - 1) * (int)measInfo.PulseLen;
                            // The data must be whole 16-bit samples and hold at least pointCount
                            // of them; a Pulses of 0 makes pointCount negative and is rejected.
                            if (acData.Length % 2 == 0 && pointCount >= 0 && pointCount <= acData.Length / 2)
                            {
                                AcousticChannel ch = new AcousticChannel()
                                {
                                    Offset = measInfo.GetAcOffset(),
                                    Frequancy = measInfo.Frequency,
                                    Amplitude = measInfo.Energy,
                                    Excess = measInfo.Q02
                                };
                                short[] shortArr = new short[(int)pointCount];
                                Buffer.BlockCopy(acData, 0, shortArr, 0, (int)pointCount * 2);
                                for (int k = 0; k < shortArr.Length; k++)
                                {
                                    // Each sample is multiplied by 1000 / 2047 and stored with its
                                    // index k as position; the channel is then wrapped into a
                                    // one-channel AcousticDevice.
                                    ch.Points.Add(new BaseAcousticPoint(shortArr[k] * 1000 / 2047f, k, measInfo.Frequency, ch, 3000000));
                                }
                                return new AcousticDevice { ch }.ToPdDevice();
                            }
                        }
                    }
                    break;
                case MeasTypes.Tuner_Type:
                    IDataBlock freqBlock = dataBlocks.FirstOrDefault(b => b.Type == 3);
                    if (freqBlock != null)
                    {
                        // Tuner data is used only when a type-3 block exists and its stFreqScan
                        // PRPD.MeasType is nonzero; the type-2 amplitude block is optional.
                        if (freqBlock.GetData().Deserialize<stFreqScan>().PRPD.MeasType != 0)
                        {
                            List<byte[]> tunedBlocks =
                                dataBlocks.Where(b => b.Type == 1).Select(b => b.GetData()).ToList();
                            IDataBlock ampBlock = dataBlocks.FirstOrDefault(b => b.Type == 2);
                            if (tunedBlocks.Any())
                                return GetSignals(infoBlockData, tunedBlocks, null, ampBlock?.GetData(), null, null);
                        }
                    }
                    break;
                case MeasTypes.UHF_Type:
                case MeasTypes.HF_v_Type:
                case MeasTypes.HF_nc_Type:
                case MeasTypes.HF_db_Type:
                    List<byte[]> pdiBlocks = dataBlocks.Where(b => b.Type == 1).Select(b => b.GetData()).ToList();
                    var extraAmpl = dataBlocks.FirstOrDefault(b => b.Type == 2);
                    if (pdiBlocks.Any())
                        return GetSignals(infoBlockData, pdiBlocks, null, extraAmpl == null ? null : extraAmpl.GetData(), null, null);
                    break;
            }
            return null;
        }

        public IPdDevice<IComplexPulse> GetSignals(byte[] header, List<byte[]> pdPulseBlockData, byte[] setup, byte[] sourceData, byte[] matrix, List<SignalHandlerDataBlock> otherBlocks)
        {
            stParameters measInfo = header.Deserialize<stParameters>();
            return measInfo.GetPdChannelCollection(pdPulseBlockData.FirstOrDefault(), sourceData);
        }
    }
}
