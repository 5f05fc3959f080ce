/*
 * Six one-byte diagram filter settings. Pack 4 inserts no padding because no field is wider than a
 * byte, so the struct is 6 bytes.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDM.Config
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stParamDiagFiltr
    {
        public byte CalcType;
        public byte MinCountPercent;
        public byte GroupCountPercent;
        public byte MinPowerPercent;
        public byte MinAvgPowerPercent;
        public byte MaxPowerPercent;
    }
}
