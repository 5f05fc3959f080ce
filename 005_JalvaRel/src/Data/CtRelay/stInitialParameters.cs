/*
 * Five single-byte date and time fields, then MaxTransformerSide = 1 side entry. The private 32
 * reserved bytes still count in the marshalled size.
 */
using System.Runtime.InteropServices;
using static JalvaRel.Data.CtRelay.Consts;

namespace JalvaRel.Data.CtRelay
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stInitialParameters
    {
        public byte Day;
        public byte Month;
        public byte Year;
        public byte Hour;
        public byte Min;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxTransformerSide)] public stInitialSideParameters[] TrSideParam;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] private byte[] Reserved;
    }
}
