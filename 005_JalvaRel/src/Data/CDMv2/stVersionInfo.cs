/*
 * Five ushort fields followed by 40 reserved bytes give a 50-byte record. Alignment is 2, so no
 * tail padding is added.
 */
namespace JalvaRel.Data.CDMv2
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stVersionInfo
    {
        public ushort DeviceType;
        public ushort SoftwareVer;
        public ushort AlteraVer;
        public ushort SetupVer;
        public ushort MeasureVer;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)] public byte[] Reserved;
    }
}
