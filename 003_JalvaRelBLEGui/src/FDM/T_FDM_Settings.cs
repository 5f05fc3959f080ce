using System.Runtime.InteropServices;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// FDM settings block (request 3): the unit's name, rotor speed and bearing ball counts.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct T_FDM_Settings
    {
        public THDR_SOS SysHeader;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = FDM_Constants.BT_ID_CMD_Size)]
        public byte[] TechIndex;
        public ushort Nr;
        public ushort Nbals1;
        public ushort Nbals2;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = FDM_Constants.Reserve)]
        public byte[] Reserve;
    }
}
