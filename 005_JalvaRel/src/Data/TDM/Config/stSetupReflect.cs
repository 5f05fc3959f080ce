/*
 * Reflection measurement settings in 32 packed bytes: three 32-bit values, a two-entry spectrum
 * filter array, two mode bytes and ten reserved bytes.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDM.Config
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stSetupReflect
    {
        public uint line_len;
        public uint base_time_flight;
        public float base_kf;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public uint[] spectrum_filter;
        public byte mode_save;
        public byte mode_spectrum_filter;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] reserve;
    }
}
