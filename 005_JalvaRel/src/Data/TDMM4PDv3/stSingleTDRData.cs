/*
 * Fixed unmanaged layout for one TDR record; Size holds its marshalled byte size, padding
 * included, computed once when the type is initialized.
 */
namespace JalvaRel.Data.TDMM4PDv3
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stSingleTDRData
    {
        public readonly static int Size = Marshal.SizeOf(typeof(stSingleTDRData));
        public uint MaximumTDRSize;
        public uint RealTDRSize;
        public stSingleTDRParam TDRParam;
        public uint SingleTDRAvrgsCnt;
    }
}
