/*
 * Two fixed three-element float arrays, RU then RI, 12 bytes each, so 24 bytes in the native
 * layout.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct ResistorsTdmm3v2Struct : IReportBlock
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] RU;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] RI;
    }
}
