/*
 * Two bytes, two pad bytes, two floats at offsets 4 and 8, then 8 reserved bytes, making a 20-byte
 * record.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CtRelay
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stDefect
    {
        public byte DefectID;
        public byte Channel;
        public float DefectIntensity;
        public float DefectProbality;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] Reserv;
    }
}
