/*
 * Setup image laid out with Pack = 1, so named blocks and ushort reserve runs sit back to back:
 * common info, 15 module entries, common and per-module connection parameters, event and
 * write-control settings, 24 channel settings plus a separate 25th, 32 register transfers and
 * Vesta parameters.
 */
using System.Runtime.InteropServices;
using JalvaRel.Data.TDM.Config;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SetTdmm0Struct : IReportBlock, IDeviceSetup
    {
        public CommonInfoTdmm0Struct CommonInformation;
        /// <summary>
        /// The seven reserve runs hold 10, 4, 1, 23, 397, 12 and 83 words, 530 words or 1060 bytes
        /// in all; resizing any one shifts every block after it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public ushort[] Reserve;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public ModuleInfoTdmm0Struct[] ModulesInformation;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ushort[] Reserve1;
        public CommonParamsTdmm0Struct CommonParams;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public ModuleConnectionParamsTdmm0Struct[] ModulesConnectionParams;
        public EventParamsTdmm0Struct EventParams;
        public ushort Reserve2;
        public AdditionalDataWriteControlTdmm0Struct AdditionalDataWriteControl;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 23)]
        public ushort[] Reserve3;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public ChannelSettingsTdmm0Struct[] ChannelsSettings;
        public Channel25SettingsTdmm0Struct Channel25Settings;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 397)]
        public ushort[] Reserve4;
        /// <summary>
        /// Each entry is 18 bytes, so the 32 transfers span 576 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public RegistersTransferTdmm0Struct[] RegistersTransfers;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public ushort[] Reserve5;
        public VestaParamsTdmm0Struct VestaParams;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 83)]
        public ushort[] Reserve6;
    }
}
