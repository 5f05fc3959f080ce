/*
 * Device setup: device info, a PD block, calibration for 15 channels in a fixed array, and a
 * closing CRC, laid out with Pack = 4.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SetTdmm4v2Struct : IReportBlock, IDeviceSetup
    {
        public DeviceTdmm4v2Struct Info;
        public PDTdmm4v2Struct PDInfo;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public ChannelCalibrationTdmm4v2Struct[] PDCalibration;

        public ushort CRC;
    }
}
