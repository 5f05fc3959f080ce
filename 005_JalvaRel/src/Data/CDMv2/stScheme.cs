/*
 * ElementCount at offset 0 is followed directly by the element array at offset 2, since stElement
 * aligns to 2. Each entry is 62 bytes.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDMv2
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stScheme
    {
        public ushort ElementCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxSchemeElements)] public stElement[] Elements;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)] public byte[] reserv;
    }
}
