/*
 * Per-channel cable settings with six ushort entries per array, packed without gaps into 30 bytes;
 * SignalLen is the only scalar wider than a byte.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDM.Config
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stCableSetupInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.MaxPDChannels)]
        public ushort[] CableLenth;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.MaxPDChannels)]
        public ushort[] Ku;
        public byte RefON;
        public byte SyncType;
        public ushort SignalLen;
        public byte ReadDelay;
        public byte Reserved;
    }
}
