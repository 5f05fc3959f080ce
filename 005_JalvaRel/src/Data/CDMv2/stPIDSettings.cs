/*
 * Four floats, two ushorts and 62 reserved bytes end at offset 82. The 4-byte alignment then adds
 * two tail bytes, making an 84-byte record.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDMv2
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct stPIDSettings
    {
        public float Kp;
        public float Ki;
        public float Kd;
        public float ScalingFactor;
        public ushort AutoTriggerDelay;
        public ushort AutoTriggerGap;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 62)] public byte[] Reserved;
    }
}
