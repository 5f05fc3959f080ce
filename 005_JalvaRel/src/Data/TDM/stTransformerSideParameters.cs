/*
 * Measured values for one transformer side, laid out with Pack 4 so that wider fields align on
 * their own size. Each per-bushing array holds MaxBushingCountOnSide (3) elements, cast to int for
 * SizeConst. Gaps appear where a lone byte precedes a wider field, and the struct comes to 128
 * bytes.
 */
using System.Runtime.InteropServices;
using JalvaRel.Data.TDM.Config;

namespace JalvaRel.Data.TDM
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stTransformerSideParameters
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int) StructConstants.MaxBushingCountOnSide)]
        public ushort[] SourceAmplitude;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int) StructConstants.MaxBushingCountOnSide)]
        public ushort[] PhaseAmplitude;

        public ushort Gamma;
        public ushort GammaPhase;

        public byte KT;
        public byte AlarmStatus;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int) StructConstants.MaxBushingCountOnSide)]
        public ushort[] RemainingLife;

        public byte DefectCode;
        /// <summary>
        /// One padding byte after DefectCode puts this field at offset 26.
        /// </summary>
        public short ChPhaseShift;
        public byte Trend;
        public byte KTPhase;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int) StructConstants.MaxBushingCountOnSide)]
        public ushort[] SignalPhase;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int) StructConstants.MaxBushingCountOnSide)]
        public ushort[] SourcePhase;

        /// <summary>
        /// Two padding bytes after SourcePhase move this float from offset 42 to offset 44.
        /// </summary>
        public float Frequency;
        public byte Temperature;

        /// <summary>
        /// Temperature sits at offset 48 and is followed by one padding byte, so this array starts
        /// at offset 50.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int) StructConstants.MaxBushingCountOnSide)]
        public ushort[] C;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int) StructConstants.MaxBushingCountOnSide)]
        public short[] tg;

        public ushort ExternalSyncShift;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] VoltageAmplitude;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] VoltagePhase;

        public ushort VoltageGamma;
        public ushort VoltageGammaPhase;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] Reserved;
    }
}
