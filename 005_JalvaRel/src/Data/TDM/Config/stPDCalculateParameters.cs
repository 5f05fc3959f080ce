/*
 * Partial-discharge calculation limits in 16 packed bytes. WatchHFTrigger is unsigned while
 * WatchUHFTrigger is signed, matching the HF/UHF trigger pair in stPDSetupInfo.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDM.Config
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stPDCalculateParameters
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] Mode;
        public ushort MinAmplHF;
        public ushort MinAmplUHF;
        public uint WatchHFTrigger;
        public int WatchUHFTrigger;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] reserved;
    }
}
