using System.Runtime.InteropServices;

namespace JalvaRel.Data.DimLoc
{
    /// <summary>
    /// Header block of a DIMLOC (and VMD-10) measurement: the measurement type (MeasTypes), the
    /// number of pulses and the samples per pulse, mains frequency, energy and Q02 of the
    /// measurement, and the acoustic trigger offset in µs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stParameters
    {
        public int MeasType;
        public uint Pulses;
        public uint PulseLen;
        public float Frequency;
        public float Energy;
        public float Q02;
        public short AcOffset;

        /// <summary>
        /// The acoustic trigger offset in µs.
        /// </summary>
        public double GetAcOffset()
        {
            return AcOffset;
        }
    }
}
