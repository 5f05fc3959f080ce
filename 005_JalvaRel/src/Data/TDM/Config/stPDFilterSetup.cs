/*
 * With Pack 4, the twelve bytes of FilterSettings end on a four-byte boundary. FilterParam
 * therefore starts at offset 12 and FilterParamAdd at 36, for 44 bytes per filter.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDM.Config
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stPDFilterSetup
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.MaxFilterLevels)]
        public ushort[] FilterSettings;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.MaxFilterLevels)]
        public uint[] FilterParam;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.MaxFilterLevelsAdd)]
        public float[] FilterParamAdd;
    }
}
