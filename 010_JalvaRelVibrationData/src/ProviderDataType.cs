/*
 * Short-sized codes held in VValueJson.Type; scalars use 0 to 4, and spectrum and array payloads
 * use 253 to 255.
 */
using System;

namespace JalvaRel.Vibration.Data
{
    public enum ProviderDataType : short
    {
        Float = 0,
        Byte = 1,
        SByte = 2,
        Short = 3,
        UShort = 4,
        FloatSpectrum = 253,
        FloatArray = 254,
        ByteArray = 255,
    }
}
