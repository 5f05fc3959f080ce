/*
 * Paired float arrays per channel kind, sized by Consts. One temperature, four current and one
 * humidity channel give 12 floats (48 bytes), plus 32 reserved bytes, for an 80-byte record.
 */
using System.Runtime.InteropServices;
using static JalvaRel.Data.CtRelay.Consts;

namespace JalvaRel.Data.CtRelay
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stAnalogCalibration
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = TemperatureChannels)] public float[] TemperatureK;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = TemperatureChannels)] public float[] TemperatureB;
        /// <summary>
        /// CurrentK and CurrentB must each hold exactly CurrentChannels = 4 entries when marshalled
        /// to native memory.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = CurrentChannels)] public float[] CurrentK;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = CurrentChannels)] public float[] CurrentB;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = HumidityChannels)] public float[] HumidityOffset;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = HumidityChannels)] public float[] HumiditySlope;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] Reserved;
    }
}
