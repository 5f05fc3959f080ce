using System.Runtime.InteropServices;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// Header of a ViPen-2 download: readings (velocity ×0.01, acceleration ×0.1, kurtosis ×0.01,
    /// temperature ×0.01), then the curve: DataLen points DataDX apart, samples scaled by Coeff.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stVPen2Header
    {
        public uint ViPen_Get_Wave_ID;
        public ushort BlockCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public short[] Values;
        public float Coeff;
        public float DataDX;
        public ushort DataLen;
    }

    /// <summary>
    /// One block of ViPen-2 samples.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stVPen2Block
    {
        public const int Size = 240;

        public ushort ViPen_Get_Data_Block;
        public uint ViPen_Get_Wave_ID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Size)]
        public short[] Data;
    }
}
