/*
 * Groups three blocks in one record: MaxPDChannels = 3 per-channel entries, then the 36-byte gamma
 * block and the 80-byte analog block.
 */
using System.Runtime.InteropServices;
using static JalvaRel.Data.CtRelay.Consts;

namespace JalvaRel.Data.CtRelay
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stCalibrationInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxPDChannels)] public stPDChCalibration[] PDCalibration;
        public stGammaCalibration GammaCalibration;
        public stAnalogCalibration AnalogCalibration;
    }
}
