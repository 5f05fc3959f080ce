/*
 * Fixed 62-byte record: a pad byte after LPhase puts LLen at offset 6, the two 21-byte arrays sit
 * at 12 and 33, and Ku lands at 54. Alignment is 2, so no tail padding is added.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDMv2
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stElement
    {
        public byte EType;
        public byte Ch;
        public byte SType;
        public byte LType;
        public byte LPhase;
        public ushort LLen;
        public ushort L1;
        public ushort L2;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)] public byte[] cablename;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)] public byte[] cablemark;
        public ushort Ku;
        public byte PartOfSwitchGear;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)] public byte[] reserv;
    }
}
