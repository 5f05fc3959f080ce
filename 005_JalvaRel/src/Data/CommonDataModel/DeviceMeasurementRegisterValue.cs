/*
 * An int address and a double value. Pack = 4 caps the double's alignment at 4, so it sits at
 * offset 4 and the record is 12 bytes.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CommonDataModel
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct DeviceMeasurementRegisterValue
    {
        public const int BLOCKTYPE = 65530;

        public int Address;
        public double Value;
    }
}
