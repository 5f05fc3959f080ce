/*
 * Calibration record for one partial-discharge channel, 86 bytes with Pack 1: a status value, a
 * 32-bit date value, six amplitudes, six pulse counts, a delay, a residual, two floats and 32
 * reserved bytes.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDM.Config
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stPDChCalibration
    {
        public ushort Status;
        public uint Date;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public float[] Amplitudes;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public ushort[] PulsesCnt;

        public short TimeDelay;
        public ushort PulsesResidual;
        public float CalibPulsesFreq;
        public float CalibPulsesAmpl;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] reserved;
    }
}
