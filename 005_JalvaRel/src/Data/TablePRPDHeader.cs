/*
 * Byte-packed header of a tabular PRPD matrix: grid size, value range, channel, Q02 amplitude,
 * frequency, accumulation, units, sensitivity and a 64-byte reserve.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data
{
    /// <summary>
    /// Заголовок табличной PRPD матрицы
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TablePRPDHeader
    {
        public int Mx;
        public int My;
        public float Min;
        public float Max;
        public int Channel;
        public float AmplitudeQ02;
        public float Frequency;
        public float AccumulatedFor;
        /// <summary>
        /// Units is a one-byte enum, so with Pack 1 Sensitivity starts unaligned at offset 33, and
        /// the header spans 101 bytes.
        /// </summary>
        public TablePRPDHeaderUnits Units;
        public float Sensitivity;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] Reserved;
    }
}
