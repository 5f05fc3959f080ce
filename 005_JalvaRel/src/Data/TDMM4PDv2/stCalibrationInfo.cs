/*
 * Fifteen 86-byte stPDChCalibration records stored back to back, 1290 bytes in total.
 */
using System.Runtime.InteropServices;
using JalvaRel.Data.TDM.Config;

namespace JalvaRel.Data.TDMM4PDv2
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stCalibrationInfo
    {
        // Калибровки ЧР
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public stPDChCalibration[] PDCalibration;
    }
}
