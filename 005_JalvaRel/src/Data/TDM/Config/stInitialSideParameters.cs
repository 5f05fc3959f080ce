/*
 * Initial winding parameters for one transformer side, 71 bytes with Pack 1; stInitialParameters
 * holds MaxTransformerSide (2) of these. Each per-bushing array holds three ushort values.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDM.Config
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stInitialSideParameters
    {
        public short ChPhaseShift;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.MaxBushingCountOnSide)]
        public ushort[] PhaseAmplitude;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.MaxBushingCountOnSide)]
        public ushort[] SourceAmplitude;

        /// <summary>
        /// Although private, this field is still marshalled as one byte under the default ANSI
        /// character set, so it fixes the offsets of all later fields. Removing it would shift each
        /// of them by one.
        /// </summary>
        private char Temperature;

        public ushort GammaAmplitude;
        public ushort GammaPhase;
        public byte KT;
        public byte KTPhase;
        public byte DefectCode;
        public byte KTSaved;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.MaxBushingCountOnSide)]
        public ushort[] SignalPhase;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.MaxBushingCountOnSide)]
        public ushort[] SourcePhase;

        public ushort RPN;
        public ushort Current;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] Reserved;
    }
}
