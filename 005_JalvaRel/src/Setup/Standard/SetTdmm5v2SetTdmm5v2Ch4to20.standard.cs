/*
 * Two type bytes, then two uints; Pack = 4 inserts 2 padding bytes before MinKofA, making 12 bytes
 * in all.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SetTdmm5v2Ch4to20
    {
        public byte TypeSensor;
        public byte TypeCalc;
        public uint MinKofA;
        public uint MaxKofB;
    }
}
