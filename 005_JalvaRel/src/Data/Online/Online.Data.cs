/*
 * Defines byte-level headers for data packets as sequential structs, so field order, Pack = 4 and
 * the fixed Reserve arrays determine every marshalled offset.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.Online
{
    public enum DataPackType : byte
    {
        AC = 0,
        HF = 1,
        UHF = 2,
    }

    /// <summary>
    /// The marshalled layout is Number 0, DataPack 1, two padding bytes, K1 4, K2 8, Sens 12, Power
    /// 16, RatedVoltage 20, ChannelPhase 22, one padding byte, DataBlockSize 24 and Reserve 28–43,
    /// for 44 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stChannelHeader
    {
        public byte Number;
        public DataPackType DataPack;
        public float K1;
        public float K2;
        public float Sens;
        public float Power;
        public ushort RatedVoltage;
        public byte ChannelPhase;
        public uint DataBlockSize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] Reserve;
    }

    /// <summary>
    /// The marshalled size is 28 bytes: Freq 0, PhaseShift 4, four single bytes 6–9 and Reserve
    /// 10–25, then two padding bytes to reach a multiple of 4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stCommonHeader
    {
        public float Freq;
        public short PhaseShift;
        public byte EnabledChannels;
        public byte Divider;
        public byte DividerCurrentNum;
        public byte AllChannelCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] Reserve;
    }
}
