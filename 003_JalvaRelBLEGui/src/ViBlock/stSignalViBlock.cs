using System.Runtime.InteropServices;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// ViBlock raw signal (DATA_CMD_SIGNAL): 2048 time steps of three shorts, one per channel.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stSignalViBlock
    {
        public const int BufferSize = 2048 * 3 * 2;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] vpo;
        public float freq;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] coeff;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = BufferSize)]
        public byte[] measure_buf;
    }
}
