/*
 * Device setup image: a device block, 6 entries in ChannelSetupInfoInt and 16 in
 * ChannelSetupInfoExt, 128 reserved bytes and a closing CRC, laid out with Pack = 4.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct SetTdmm9Struct : IReportBlock, IDeviceSetup
    {
        public DeviceTdmm9Struct SetupInfo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public ChannelTdmm9Struct[] ChannelSetupInfoInt;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public ChannelTdmm9Struct[] ChannelSetupInfoExt;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] Reserved;
        public ushort CRC;
    }
}
