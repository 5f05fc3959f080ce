/*
 * Four ushorts, then an embedded 8-byte stTDRWindowParam at offset 8, making a 16-byte record with
 * no padding.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDMv2
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stSingleTDRParam
    {
        public ushort Active;
        public ushort NumChan;
        public ushort Averages;
        public ushort Reserved;
        public stTDRWindowParam Wnd;
    }
}
