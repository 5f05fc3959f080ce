using System.Runtime.InteropServices;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// The ViPen waveform as the pen sends it on C_WAV_READ (0x0D7A bytes): a header, then 25
    /// blocks of 64 samples; every block carries the wave ID of the header it belongs to.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stVPenData
    {
        public const int BlockCount = 25;

        public stVPenHeader Header;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = BlockCount)]
        public stVPenBlock[] Blocks;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stVPenHeader
    {
        public uint ViPen_Get_Wave_ID;
        /// <summary>
        /// Sample scale: a raw sample times Coeff gives the value in the measured units.
        /// </summary>
        public float Coeff;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 92)]
        public byte[] Reserve;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stVPenBlock
    {
        public const int Size = 64;

        public ushort ViPen_Get_Data_Block;
        public uint ViPen_Get_Wave_ID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Size)]
        public short[] Data;
    }
}
