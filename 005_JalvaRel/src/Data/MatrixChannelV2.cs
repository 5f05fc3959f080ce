/*
 * A per-channel matrix header with 4-byte packing that starts with the fields of MatrixChannelV1.
 * It adds number, range, grid size, measurement type, rated voltage and reserve fields.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct MatrixChannelV2
    {
        public int ItemsCount;
        public int Count;
        public float Sens;
        public float Power;
        public float Shift;
        public float Amp;
        public int Size;
        public byte IsEnabled;
        public byte IsHf;
        /// <summary>
        /// Number fills the two bytes after IsEnabled and IsHf, so Min starts at offset 32 with no
        /// padding.
        /// </summary>
        public ushort Number;
        public float Min;
        public float Max;
        public int Mx;
        public int My;
        public byte MeasurementType;
        public byte R12;
        public byte R13;
        public byte R14;
        public uint RatedVoltage;
        public uint R3;
        public uint R4;
    }
}
