/*
 * Per-side measured values laid out with Pack = 1: a phase shift, several three-element ushort
 * amplitude and phase arrays, temperature, gamma and voltage readings, and current, 43 bytes in
 * all.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SideParamsTdmm3v1Struct
    {
        public short ChPhaseShift;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] PhaseAmplitude;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] SourceAmplitude;
        /// <summary>
        /// This single byte sits at offset 14, so GammaAmplitude starts at odd offset 15 with no
        /// padding.
        /// </summary>
        public byte Temperature;   
        public ushort GammaAmplitude;
        public ushort GammaPhase;
        public ushort VoltageGamma;
        public ushort VoltageGammaPhase;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] SignalPhase;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] SourcePhase;

        public ushort Current;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] VoltageAmpl;
    }
}
