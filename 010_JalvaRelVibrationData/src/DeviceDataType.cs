/*
 * Byte-sized type codes whose values equal the same-named ProviderDataType members.
 */
using System;

namespace JalvaRel.Vibration.Data
{
    public enum DeviceDataType : byte
    {
        Float = 0,
        Byte = 1,
        SByte = 2,
        Short = 3,
        UShort = 4,
        FloatArray = 254,
        ByteArray = 255,
    }
}
